/*
 * Tutorial click step that points at the info button of the first plot quest in the left HUD quest
 * panel and makes that button pulse while the step runs. OnStarted captures the quest item once,
 * before it calls the base, and StartAction, CompleteAction and FindTarget all reuse that same
 * item. If the list was empty, each of them does nothing or returns null.
 */
using UnityEngine;
using System.Linq;


public class PhaseClickHudPlotQuestInfoButton : PhaseClick
{
    public PhaseClickHudPlotQuestInfoButton(float focusSize = 0.05F, float buttonSize = 0.05F)
    {
        FocusSize = focusSize;
        ButtonSize = buttonSize;
    }

    public float FocusSize { get; private set; }
    public float ButtonSize { get; private set; }

    private UIQuestItem m_QusetItem;

    protected override void OnStarted()
    {
        m_QusetItem = GUIManager.Instance.LeftHud.QuestPanel.PlotQuestList.Items.FirstOrDefault();

        base.OnStarted();
    }

    protected override void StartAction()
    {
        base.StartAction();

        if (m_QusetItem != null)
        {
            m_QusetItem.InfoButtonPulsationEnabled = true;
        }
    }

    protected override void CompleteAction()
    {
        base.CompleteAction();

        // Pulsing is switched off again here so that it does not last beyond the step.
        if (m_QusetItem != null)
        {
            m_QusetItem.InfoButtonPulsationEnabled = false;
        }
    }

    protected override GameObject FindTarget()
    {
        if (m_QusetItem != null)
        {
            return m_QusetItem.InfoButton.gameObject;
        }

        return null;
    }

    protected override Camera FindCamera()
    {
        return GUIManager.Instance.m_InterfaceCamera;
    }

    protected override TutorialArrowStyle GetArrowStyle()
    {
        return TutorialArrowStyle.Left;
    }

    protected override float GetFocusSize()
    {
        return FocusSize;
    }

    protected override float GetButtonSize()
    {
        return ButtonSize;
    }
}
