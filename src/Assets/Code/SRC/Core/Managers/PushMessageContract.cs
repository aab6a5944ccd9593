/*
 * Push notification for a contract that completed or restarted, with a click that guides the
 * player to what the contract needs. Completed train or water contracts lead to their mine, or
 * else to their city quarter. Completed air contracts and all restarts open the air transport
 * window for the first air transport quarter. Each guide helper stops quietly when a manager or
 * target is missing, and mine and quarter highlights are queued through DelayedActionController.
 */
using System.Linq;

public class PushMessageContract : PushMessage
{
    public enum PushMessageContractType
    {
        Complete,
        Restart
    }


    Contract my_contract;
    PushMessageContractType my_type;


    public PushMessageContract(Contract contract, PushMessageContractType pushType)
    {
        my_type = pushType;
        my_contract = contract;
        m_itemID = contract.Id;

        // Only the completion text names the contract; the restart text is fixed.
        if (pushType == PushMessageContractType.Complete)
        {
            m_message = LocMan.GetStrFormat(
                "Message_Contract_Complete",
                LocMan.GetStr(contract.ItemData.m_itemNameKey)
            );
        }
        else if (pushType == PushMessageContractType.Restart)
        {
            m_message = LocMan.GetStr("Message_Contract_Restart");
        }
    }


    public override void OnMessageClick()
    {
        if (this.my_type == PushMessageContractType.Complete)
        {
            var cd = my_contract;
            if (cd != null)
            {
                var dData = cd.ItemData;
                if (dData != null && cd.ContractData != null)
                {
                    // The item stores its transport type as an int, which is cast to TransportType
                    // here.
                    TransportType transportType = (TransportType)dData.m_transportType;

                    if (transportType == TransportType.Train
                    || transportType == TransportType.Water)
                    {
                        var ccd = cd.ContractData;
                        if (ccd != null)
                        {
                            // A positive mine id takes precedence; the quarter is used only when
                            // no mine id is set.
                            if (ccd.m_MineId > 0)
                            {
                                GuideToMine(ccd.m_MineId);
                            }
                            else if (ccd.m_CityQuarterId > 0)
                            {
                                GuideToQuarter(ccd.m_CityQuarterId);
                            }
                        }
                    }
                    else if (transportType == TransportType.Air)
                    {
                        GuideToAirQuarter();
                    }
                }
            }
        }
        else if (this.my_type == PushMessageContractType.Restart)
        {
            // Restart messages ignore the contract and always open the air window.
            GuideToAirQuarter();
        }
    }


    private void GuideToMine(int mineId)
    {
        MineManager mineManager = MineManager.Instance;
        if (mineManager == null)
        {
            return;
        }

        MineLogic mine = mineManager.GetMine(mineId);
        if (mine == null)
        {
            return;
        }

        DelayedActionController dac = DelayedActionController.Instance;
        if (dac == null)
        {
            return;
        }

        // The mine is looked up at click time, and the delayed action highlights that object.
        dac.SetDelayedAction(() =>
        {
            Guide.BuildMines(new System.Collections.Generic.List<MineLogic>{ mine });
        });
    }


    private void GuideToQuarter(int quarterId)
    {
        CityScreenManager cityScreenManager = CityScreenManager.Instance;
        if (cityScreenManager == null)
        {
            return;
        }

        BaseQuarterLogic quarter = cityScreenManager.FindQuarter(quarterId);
        if (quarter == null)
        {
            return;
        }

        DelayedActionController dac = DelayedActionController.Instance;
        if (dac == null)
        {
            return;
        }

        dac.SetDelayedAction(() =>
        {
            Guide.HighlightQuarter(quarter);
        });
    }


    private void GuideToAirQuarter()
    {
        CityScreenManager cityScreenManager = CityScreenManager.Instance;
        if (cityScreenManager == null)
        {
            return;
        }

        // Only the first transport-air quarter is used, and the window receives it as its
        // argument.
        var airQuarter = (from q in cityScreenManager.GetQuarterList(QuarterItem.QuarterType.TransportAir)
                          select q).FirstOrDefault();
        if (airQuarter == null)
        {
            return;
        }

        WindowsManager windowsManager = WindowsManager.Instance;
        if (windowsManager == null)
        {
            return;
        }

        windowsManager.OpenWindow("UIAirTransportWindow", airQuarter);
    }
}
