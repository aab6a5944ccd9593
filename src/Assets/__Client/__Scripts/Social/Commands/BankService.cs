using System;

/// <summary>A bank offer (in-app purchase) as the server lists it.</summary>
[Serializable]
public class BankService
{
    public int service_id;
    public int service_position;
    public float price;
    public int money_game;
    public int money_real;
    public int old_money_game;
    public int old_money_real;
    public int reward_item_id;
    public int reward_count;
    public int good_offer;
    public int bonus_count;
    public int parent_service_id;
    public int bank_event_id;
    public string event_tag;
    public string name_android;

    /// <summary>The store product id of the offer (the server gives the market name).</summary>
    public string GetPlatformSpecificServiceMarketName()
    {
        return name_android;
    }
}
