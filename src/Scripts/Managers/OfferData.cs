/*
 * Holds one offer's settings and the list of items it grants, and converts them to and from a
 * string-keyed dictionary for saving. Store writes each field under a fixed key, saving the enum
 * and the bool as integers and the items as a list of small dictionaries. Restore reads the same
 * keys back.
 */
using System.Collections.Generic;
using Drameren;

public class OfferData
{
    public enum OfferType
    {
        DirectInApp,
        InGame,
    }
    
    /// <summary>
    /// Chooses the flow in Offer.ApplyOffer: a store purchase through m_BankServiceId, or granting
    /// m_Items directly.
    /// </summary>
    public OfferType m_Type;
    public int m_Id;
    /// <summary>
    /// In seconds; used when the offer starts outside its scheduled window.
    /// </summary>
    public int m_Duration;
    public int m_MinUserLevel;
    public int m_BankServiceId;
	public int m_MoneyGame;
    public int m_MoneyReal;
    public bool m_SingleUse;
    /// <summary>
    /// Seconds of cooldown after the offer ends before Tick starts it again.
    /// </summary>
    public int m_TimeOut;
    /// <summary>
    /// Unix seconds bounding the scheduled window; Offer treats both ends as exclusive.
    /// </summary>
    public int m_StartTimestamp;
    public int m_EndTimestamp;
	public int m_PersonItemId;
    public string m_NameKey;
    public string m_DescriptionKey;
    
    public List<ItemPrice> m_Items = new List<ItemPrice>();
    
    public void Store(Dictionary<string, object> gameData)
    {
        gameData["type"] = (int)m_Type;
        gameData["id"] = m_Id;
        gameData["duration"] = m_Duration;
        gameData["min_user_level"] = m_MinUserLevel;
        gameData["bank_service_id"] = m_BankServiceId;
        gameData["money_game"] = m_MoneyGame;
        gameData["money_real"] = m_MoneyReal;
        // Stored as 1 or 0, and Restore treats any non-zero value as true.
        gameData["single_use"] = m_SingleUse ? 1 : 0;
        gameData["time_out"] = m_TimeOut;
        gameData["start_ts"] = m_StartTimestamp;
        gameData["end_ts"] = m_EndTimestamp;
		gameData["person_item_id"] = m_PersonItemId;
        gameData["name_key"] = m_NameKey;
		gameData["description_key"] = m_DescriptionKey;
        
        List<Dictionary<string, object>> items = new List<Dictionary<string, object>>();
        foreach (ItemPrice itemPrice in m_Items)
        {
            Dictionary<string, object> itemData = new Dictionary<string, object>();
            itemData["item_id"] = itemPrice.m_ItemId;
            itemData["amount"] = itemPrice.m_Amount;
            items.Add(itemData);
        }
        
        gameData["items"] = items;
    }
    
    public bool Restore(Dictionary<string, object> gameData)
    {
        if (gameData == null)
        {
            // A null dictionary is the only case reported as failure here.
            return false;
        }
        
        int typeId;
        gameData.TryGetInt("type", out typeId);
        m_Type = (OfferType)typeId;
        gameData.TryGetInt("id", out m_Id);
        gameData.TryGetInt("duration", out m_Duration);
        gameData.TryGetInt("min_user_level", out m_MinUserLevel);
        gameData.TryGetInt("bank_service_id", out m_BankServiceId);
		gameData.TryGetInt("money_game", out m_MoneyGame);
		gameData.TryGetInt("money_real", out m_MoneyReal);
        int singleUse;
        gameData.TryGetInt("single_use", out singleUse);
        m_SingleUse = (singleUse != 0);
        gameData.TryGetInt("time_out", out m_TimeOut);
        gameData.TryGetInt("start_ts", out m_StartTimestamp);
        gameData.TryGetInt("end_ts", out m_EndTimestamp);
		gameData.TryGetInt("person_item_id", out m_PersonItemId);
		gameData.TryGetString("name_key", out m_NameKey);
        gameData.TryGetString("description_key", out m_DescriptionKey);
        
        List<object> items = gameData.GetList("items");
        // Items are appended, so restoring into an instance that already has items keeps those as
        // well; Offer.Restore always uses a fresh instance.
        foreach (object item in items)
        {
            Dictionary<string, object> itemData = item as Dictionary<string, object>;
            
            ItemPrice itemPrice = new ItemPrice();
            itemData.TryGetInt("item_id", out itemPrice.m_ItemId);
            itemData.TryGetInt("amount", out itemPrice.m_Amount);
            
            m_Items.Add(itemPrice);
        }
        
        return true;
    }
}
