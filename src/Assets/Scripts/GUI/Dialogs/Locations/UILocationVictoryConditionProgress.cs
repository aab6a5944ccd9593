/*
 * Shows live progress toward a location's victory condition. It uses a player-versus-opponent view
 * for the two resource-amount conditions and an item view for the get-item and reach-amount
 * conditions. Set casts the victory condition to each of four types, keeps the results in fields,
 * and chooses which roots and labels are visible. Update then rewrites labels every frame from the
 * first non-null cached field, checked in the same order as Set, so Set must run before any label
 * updates.
 */
using Drameren;
using System;
using UI.Common;
using UnityEngine;

public class UILocationVictoryConditionProgress1 : MonoBehaviour
{
    public UIBaseImage m_ResourceImage;
    public UILabel m_TimerLabel;
    public UILabel m_TimerLabelInfinity;
    public UILabel m_PlayerResourceLabel;
    public UILabel m_OpponentResourceLabel;

    [SerializeField]
    private GameObject m_ConditionWithOpponentRoot;

    [SerializeField]
    private GameObject m_ConditionGetItemRoot;

    [SerializeField]
    private GameObject m_ConditionGetItemResourceItem;

    [SerializeField]
    private UILabel m_ConditionGetItemResourceItemCaption;

    private Location m_Location;
    /// <summary>
    /// Filled by Set through as-casts. A condition of any other type leaves all four null, and
    /// Update then writes nothing.
    /// </summary>
    private LocationVictoryConditionResourceAmountGreater m_ResourceAmountGreaterThanOpponentCondition;
    private LocationVictoryConditionResourceAmountFaster m_FastestResourseCondition;
    private LocationVictoryConditionGetItem m_GetItemCondition;
    private LocationVictoryConditionReachItemAmount m_ReachItemAmountCondition;

    public void Set(Location location)
    {
        if (location != null)
        {
            m_Location = location;

            // These four are switched on for every non-null location before the branch below
            // narrows the timer display.
            m_ResourceImage.gameObject.SetActive(true);
            m_TimerLabel.gameObject.SetActive(true);
            m_PlayerResourceLabel.gameObject.SetActive(true);
            m_OpponentResourceLabel.gameObject.SetActive(true);

            m_ResourceAmountGreaterThanOpponentCondition = m_Location.VictoryCondition as LocationVictoryConditionResourceAmountGreater;
            m_FastestResourseCondition = m_Location.VictoryCondition as LocationVictoryConditionResourceAmountFaster;
            m_GetItemCondition = m_Location.VictoryCondition as LocationVictoryConditionGetItem;
            m_ReachItemAmountCondition = m_Location.VictoryCondition as LocationVictoryConditionReachItemAmount;

            // For a Greater condition the countdown timer shows and the infinity label hides.
            // Update fills both resource counts and the remaining time.
            if (m_ResourceAmountGreaterThanOpponentCondition != null)
            {
                m_ConditionWithOpponentRoot.SetActive(true);
                m_ConditionGetItemRoot.SetActive(false);

                m_ResourceImage.TextureId = m_ResourceAmountGreaterThanOpponentCondition.ResourceItemId;
                if (m_TimerLabelInfinity != null)
                {
                    m_TimerLabelInfinity.gameObject.SetActive(false);
                }

                if (m_TimerLabel != null)
                {
                    m_TimerLabel.gameObject.SetActive(true);
                }
            }
            else if (m_FastestResourseCondition != null)
            {
                // A Faster condition has no time limit, so the infinity label replaces the timer
                // and Update never writes m_TimerLabel. Counts show as "player / target" and
                // "opponent / target".
                m_ConditionWithOpponentRoot.SetActive(true);
                m_ConditionGetItemRoot.SetActive(false);

                m_ResourceImage.TextureId = m_FastestResourseCondition.ResourceItemId;
                if (m_TimerLabelInfinity != null)
                {
                    m_TimerLabelInfinity.gameObject.SetActive(true);
                    m_TimerLabelInfinity.text = LocMan.GetStr("label_infinity");
                }

                if (m_TimerLabel != null)
                {
                    m_TimerLabel.gameObject.SetActive(false);
                }
            }
            else if (m_GetItemCondition != null || m_ReachItemAmountCondition != null)
            {
                // Get-item and reach-amount conditions are both read through
                // LocationVictoryConditionResource for the item id and the info.
                var condition = m_Location.VictoryCondition as LocationVictoryConditionResource;
                
                m_ConditionWithOpponentRoot.SetActive(false);
                m_ConditionGetItemRoot.SetActive(true);

                var resourceItemScript = m_ConditionGetItemResourceItem.GetComponent<UIResourceItem>();
                m_ConditionGetItemResourceItemCaption.text = LocMan.GetStr(PrefabData<ItemManager>.Instance.GetItem(condition.ResourceItemId).m_itemNameKey);

                var info = condition.GetInfo();
                // The amount text is built once here as "player / target", e.g. "3 / 10"; in this
                // mode Update refreshes only the timer.
                resourceItemScript.Init(string.Empty, condition.ResourceItemId, string.Format("{0} / {1}", info.m_PlayerResourceAmount, info.m_TargetResourceAmount));

                resourceItemScript.ShowTooltip = false;

                if (m_TimerLabel != null)
                {
                    m_TimerLabel.gameObject.SetActive(true);
                }

                if (m_TimerLabelInfinity != null)
                {
                    m_TimerLabelInfinity.gameObject.SetActive(false);
                }

            }
        }
        else
        {
            // A null location hides the image, the timers and both resource labels. The root
            // objects are left as they were.
            m_ResourceImage.gameObject.SetActive(false);
            if (m_TimerLabel != null)
            {
                m_TimerLabel.gameObject.SetActive(false);
            }

            if (m_TimerLabelInfinity != null)
            {
                m_TimerLabelInfinity.gameObject.SetActive(false);
            }

            m_PlayerResourceLabel.gameObject.SetActive(false);
            m_OpponentResourceLabel.gameObject.SetActive(false);
        }
    }

    private void Update()
    {
        if (m_ResourceAmountGreaterThanOpponentCondition != null)
        {
            // RemainingTime is taken as seconds.
            m_TimerLabel.text = Tools.GetTimeFormat2(TimeSpan.FromSeconds(m_ResourceAmountGreaterThanOpponentCondition.RemainingTime));

            m_PlayerResourceLabel.text = m_ResourceAmountGreaterThanOpponentCondition.PlayerResourceAmount.ToString();
            m_OpponentResourceLabel.text = m_ResourceAmountGreaterThanOpponentCondition.Opponent.ResourceAmount.ToString();
        }
        else if (m_FastestResourseCondition != null)
        {
            m_PlayerResourceLabel.text = string.Format("{0} / {1}", m_FastestResourseCondition.PlayerResourceAmount, m_FastestResourseCondition.TargetResourceAmount);
            m_OpponentResourceLabel.text = string.Format("{0} / {1}", m_FastestResourseCondition.Opponent.ResourceAmount, m_FastestResourseCondition.TargetResourceAmount);
        }
        else if (m_GetItemCondition != null || m_ReachItemAmountCondition != null)
        {
            // Remaining time is LifeTime minus ElapsedTime, rounded to the nearest whole second,
            // so 90.6 becomes 91.
            m_TimerLabel.text = Tools.GetTimeFormat2(TimeSpan.FromSeconds(Mathf.RoundToInt(m_Location.LifeTime - m_Location.ElapsedTime)));
        }
    }
}
