/*
 * Condition widget for the Faster victory condition, with two panels. Before the start it lists
 * the entry price and the time until the location's finish timestamp. While running it shows the
 * target resource, the player's progress and the remaining lifetime. Init fills everything once,
 * and nothing here refreshes it later.
 */
using UI.Common;
using UnityEngine;

public class UIResourceBeforeTimeoutWidget : UIConditionWidget
{
    public UITimer m_Timer;
    public UILabel m_TimerLabel;
    public UIBaseImage m_ResourceImage;
    public UILabel m_ResourceAmountLabel;
    public UILabel m_ResourceName;
    public UIGridPlus m_Grid;

    public GameObject m_StartPanel;
    public GameObject m_ContinuePanel;

    private LocationVictoryConditionResourceAmountFaster m_Condition;
    private Location m_Location;

    public override void Init(Location location)
    {
        m_Location = location;
        m_Condition = m_Location.VictoryCondition as LocationVictoryConditionResourceAmountFaster;
        // For any condition other than Faster, only the timer is hidden and the panels are left as
        // they were.
        if (m_Condition != null)
        {
            // States other than Idle and Working change nothing beyond storing the location and
            // condition.
            if (m_Location.State == LocationState.Idle)
            {
                m_StartPanel.gameObject.SetActive(true);
                m_ContinuePanel.gameObject.SetActive(false);
              
                var price = m_Location.GetStartPrice();

                // Silver and gold entries are added only for positive amounts, ahead of the item
                // entries. A price of 0 silver, 20 gold and two items gives three entries.
                if (price.m_GameMoney > 0)
                {
                    var resource = Drameren.Tools.CreateResourceItem(m_Grid.gameObject, "ResourceItem");
                    resource.Init(UIResourceItem.SILVER, price.m_GameMoney, true);
                }

                if (price.m_RealMoney > 0)
                {
                    var resource = Drameren.Tools.CreateResourceItem(m_Grid.gameObject, "ResourceItem");
                    resource.Init(UIResourceItem.GOLD, price.m_RealMoney, true);
                }

                foreach (var item in price.m_Items)
                {
                    var resource = Drameren.Tools.CreateResourceItem(m_Grid.gameObject, "ResourceItem");
                    resource.Init(item);
                }

                m_Grid.repositionNow = true;

                // Seconds until the location's finish timestamp, measured from the current Unix
                // time.
                var remainTime = m_Location.FinishTimestamp - Drameren.Tools.GetUnixTimeInSeconds();

                m_TimerLabel.text = LocMan.GetStr("location_time_condition_label");
                if (m_Timer)
                {
                    m_Timer.m_TimeLabel.text = Drameren.Tools.GetTimeFormat2((float)remainTime);
                }
            }
            else if (m_Location.State == LocationState.Working)
            {
                m_StartPanel.gameObject.SetActive(false);
                m_ContinuePanel.gameObject.SetActive(true);

                m_ResourceImage.TextureId = m_Condition.ResourceItemId;

                var item = PrefabData<ItemManager>.Instance.GetItem(m_Condition.ResourceItemId);

                m_ResourceName.text = LocMan.GetStr(item.m_itemNameKey);

                // Progress text such as "4 / 10" for 4 of 10 needed.
                m_ResourceAmountLabel.text = string.Format("{0} / {1}", m_Condition.PlayerResourceAmount, m_Condition.TargetResourceAmount);
                m_TimerLabel.text = LocMan.GetStr("location_remain_time_condition_label");

                if (m_Timer)
                {
                    // Remaining time here is lifetime minus elapsed time, not the finish timestamp
                    // used in the idle state.
                    m_Timer.m_TimeLabel.text = Drameren.Tools.GetTimeFormat2(m_Location.LifeTime - m_Location.ElapsedTime);
                }
            }
        }
        else
        {
            m_Timer.gameObject.SetActive(false);
        }
    }
}
