/*
 * Sends bank.service_list and parses the answer into three parts: an optional active BankEvent,
 * the primary BankServices list and the extended AllServices list. The constructor creates both
 * lists, and parsing appends to them without clearing them first. The event is kept only when it
 * has an id and at least 40 remains before end_time, measured against LogicTimeManager's server
 * time. Primary services are deduplicated by service_id, but extended ones are not. An exception
 * sets Succeeded to false but keeps whatever was parsed before it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Drameren;
using UnityEngine;

public class GetBankServicesCommand : ServerCommand
{
    public BankEvent BankEvent { get; private set; }
    public bool Succeeded { get; private set; }
    public List<BankService> BankServices { get; private set; }
    public List<BankService> AllServices { get; private set; }

    public GetBankServicesCommand()
    {
        BankServices = new List<BankService>();
        AllServices = new List<BankService>();
    }

    #region ServerCommand
    public override string CommandName
    {
        get { return "bank.service_list"; }
    }

    protected override void OnRequestSucceeded(Dictionary<string, object> commandResponse)
    {
        BankEvent = null;
        Succeeded = true;
        Dictionary<string, object> dic = new Dictionary<string, object>();
        try
        {
            // When active_event is absent, BankEvent stays null.
            if (commandResponse.TryGetDictionary("active_event", out dic))
            {
                BankEvent = new BankEvent();

                // Values are written straight into BankEvent through out arguments, which compiles
                // only because these members are fields, not properties. Without an id, the whole
                // event is dropped.
                if (dic.TryGetInt("id", out BankEvent.id))
                {
                    dic.TryGetString("localization_name_key", out BankEvent.localization_name_key);
                    dic.TryGetString("localization_desc_key", out BankEvent.localization_desc_key);
                    // event_tag fills localization_label_key, not a member of the same name.
                    dic.TryGetString("event_tag", out BankEvent.localization_label_key);
                    dic.TryGetInt("event_type_id", out BankEvent.event_type_id);
                    dic.TryGetInt("value", out BankEvent.value);
                    dic.TryGetInt("icon_item_id", out BankEvent.item_id);
                    dic.TryGetLong("start_time", out BankEvent.start_time);
                    dic.TryGetLong("end_time", out BankEvent.end_time);
                    dic.TryGetInt("item_map_instance_item_id", out BankEvent.m_LocationItemId);
                    // For example, end_time 1000 with server time 970 gives timeLeft 30, which is
                    // below 40, so the event is discarded. An end_time of 1050 gives 80, and the
                    // event is kept.
                    BankEvent.timeLeft = BankEvent.end_time - LogicTimeManager.Instance.ServerTime;

                    if (BankEvent.timeLeft < 40)
                    {
                        BankEvent = null;
                    }
                }
                else
                {
                    BankEvent = null;
                }
            }

            List<object> dataArray = new List<object>();
            if (commandResponse.TryGetList("data", out dataArray))
            {
            
	            foreach (object rawService in dataArray)
	            {
	                // With as, a non-dictionary entry becomes null. ParceService then indexes it,
	                // so the entry throws and stops the parsing of everything after it.
	                var dict = rawService as Dictionary<string, object>;

	                BankService bankService = ParceService(dict);

	                // This is a linear scan for each entry, and the first entry with a given id
	                // wins. For example, ids 5, 7, 5 keep 5 and 7 and log "5 WrongID" once.
	                bool IsDublicate = BankServices.Any(arg => arg.service_id == bankService.service_id);
					if (!IsDublicate)
					{
						BankServices.Add(bankService);
					}
					else
					{
						Debug.LogWarning(bankService.service_id + " WrongID");
					}
				}
            }

            List<object> extendedList = new List<object>();
            if (commandResponse.TryGetList("extended_list", out extendedList))
            {
                // Extended entries are added without the duplicate check used for the primary
                // list.
                foreach (var rawExtService in extendedList)
                {
                    var dict = rawExtService as Dictionary<string, object>;
                    BankService bankService = ParceService(dict);
                    
                    if (bankService != null)
                    {
                        AllServices.Add(bankService);
                    }
                }
            }
        }
        catch (Exception exc)
        {
            Succeeded = false;
            Debug.LogException(exc);
        }
    }

    /// <summary>
    /// The keys from service_id through service_market_name are read with the indexer and throw if
    /// missing. The rest fall back to 0 or an empty string. price uses InvariantCulture, so a
    /// string such as "0.99" parses the same under any device locale.
    /// </summary>
    private BankService ParceService(Dictionary<string, object> serviceDict)
    {
        var bankService = new BankService();
        bankService.service_id             = Convert.ToInt32(serviceDict["service_id"]);
        bankService.service_position       = Convert.ToInt32(serviceDict["service_position"]);
        bankService.price                  = Convert.ToSingle(serviceDict["price"], System.Globalization.CultureInfo.InvariantCulture);
        bankService.money_game             = Convert.ToInt32(serviceDict["money_game"]);
        bankService.money_real             = Convert.ToInt32(serviceDict["money_real"]);
        var android_shop_item_name        = Convert.ToString(serviceDict["service_market_name"]);
        bankService.reward_item_id         = serviceDict.GetInt("reward_item_id", 0);
        bankService.reward_count           = serviceDict.GetInt("reward_count", 0);
        bankService.good_offer             = serviceDict.GetInt("good_offer", 0);
        bankService.bonus_count            = serviceDict.GetInt("bonus_count", 0);
        bankService.parent_service_id      = serviceDict.GetInt("parent_service_id", 0);
        bankService.bank_event_id          = serviceDict.GetInt("bank_event_id", 0);
        bankService.old_money_real         = serviceDict.GetInt("old_money_real", 0);
        bankService.old_money_game         = serviceDict.GetInt("old_money_game", 0);
        bankService.event_tag              = serviceDict.GetString("event_tag", string.Empty);

        bankService.name_android           = android_shop_item_name;

        return bankService;
    }

    #endregion
}
