/*
 * Shows the duration and resource image of a Greater victory condition and hides the timer for any
 * other condition type. The timer and image are optional and skipped when unassigned.
 */
using UnityEngine;

public class UITimeConditionWidget : UIConditionWidget
{
    public UITimer m_Timer;
    public UIBaseImage m_ResourceImage;

    private LocationVictoryConditionResourceAmountGreater m_Condition;

    public override void Init(Location location)
    {
        m_Condition = location.VictoryCondition as LocationVictoryConditionResourceAmountGreater;
        if (m_Condition != null)
        {
            if (m_Timer)
            {
                // Duration is handed to the timer unchanged.
                m_Timer.UpdateTime(m_Condition.Duration);
            }

            if (m_ResourceImage)
            {
                m_ResourceImage.TextureId = m_Condition.ResourceItemId;
            }
        }
        else
        {
            m_Timer.gameObject.SetActive(false);
        }
    }
}
