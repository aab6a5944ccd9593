/*
 * Tutorial click step on the first plot quest in the left HUD. The arrow and focus go to the
 * quest's image, while FindMessageTarget returns its main button. Both look up the first item
 * again on every call and return null when the list is empty. m_SupressClick skips the base click
 * action.
 */
using UnityEngine;
using System.Linq;


public class PhaseClickHudPlotQuestMainButton : PhaseClick
{
    public PhaseClickHudPlotQuestMainButton(bool supressClick = false)
    {
        m_SupressClick = supressClick;
    }

    protected override GameObject FindTarget()
    {
        var activeQuest = GUIManager.Instance.LeftHud.QuestPanel.PlotQuestList.Items.FirstOrDefault();
        return activeQuest != null ? activeQuest.Image.gameObject : null;
    }
    private bool m_SupressClick;

    protected override GameObject FindMessageTarget()
    {
        var activeQuest = GUIManager.Instance.LeftHud.QuestPanel.PlotQuestList.Items.FirstOrDefault();
        return activeQuest != null ? activeQuest.MainButton.gameObject : null;
    }

    protected override Camera FindCamera()
    {
        return GUIManager.Instance.m_InterfaceCamera;
    }

    protected override TutorialArrowStyle GetArrowStyle()
    {
        return TutorialArrowStyle.Left;
    }

    protected override void ClickAction()
    {
        if (!m_SupressClick)
            base.ClickAction();
    }
}
