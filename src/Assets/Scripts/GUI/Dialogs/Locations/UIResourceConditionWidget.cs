/*
 * Shows the target resource and amount of a Faster victory condition in one resource item; other
 * condition types leave the item untouched.
 */
using UnityEngine;

public class UIResourceConditionWidget : UIConditionWidget
{
    public UIResourceItem m_ResourceItem;

    private LocationVictoryConditionResourceAmountFaster m_Condition;
    private Location m_Location;

    public override void Init(Location location)
    {
        m_Location = location;
        m_Condition = m_Location.VictoryCondition as LocationVictoryConditionResourceAmountFaster;
        if (m_Condition != null)
        {
            m_ResourceItem.Init(m_Condition.ResourceItemId, m_Condition.TargetResourceAmount, true);
        }
    }
}
