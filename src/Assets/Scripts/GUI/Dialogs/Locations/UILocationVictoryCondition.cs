/*
 * Switches between a resource widget and a time widget according to the concrete type of a
 * location's victory condition.
 */
using UnityEngine;

public class UILocationVictoryCondition1 : MonoBehaviour
{
    public UIResourceConditionWidget m_ResourceConditionWidget;
    public UITimeConditionWidget m_TimeConditionWidget;

    public void Set(Location location)
    {
        if (location != null)
        {
            // Faster conditions use the resource widget and Greater conditions the time widget,
            // activated before its Init. Any other condition type, or a null location, hides both.
            if (location.VictoryCondition is LocationVictoryConditionResourceAmountFaster)
            {
                m_ResourceConditionWidget.gameObject.SetActive(true);
                m_TimeConditionWidget.gameObject.SetActive(false);

                m_ResourceConditionWidget.Init(location);
            }
            else if (location.VictoryCondition is LocationVictoryConditionResourceAmountGreater)
            {
                m_ResourceConditionWidget.gameObject.SetActive(false);
                m_TimeConditionWidget.gameObject.SetActive(true);

                m_TimeConditionWidget.Init(location);
            }
            else
            {
                m_ResourceConditionWidget.gameObject.SetActive(false);
                m_TimeConditionWidget.gameObject.SetActive(false);
            }
        }
        else
        {
            m_ResourceConditionWidget.gameObject.SetActive(false);
            m_TimeConditionWidget.gameObject.SetActive(false);
        }
    }
}
