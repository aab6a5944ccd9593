/*
 * Targets the main button of the research tree node for a given research item in the active
 * research window. A flag set at construction switches between two modes. Normally both button and
 * focus size are 0.1 and the base click action runs. With the flag set, both sizes become 10 and
 * the click action is skipped.
 */
using UnityEngine;

public class PhaseClickResearchWindowItem  : PhaseClick {
    public PhaseClickResearchWindowItem(int researchItemId, bool supressClickAction = false)  {
        ResearchItemId = researchItemId;
        SupressClickAction = supressClickAction;
    }
	public int ResearchItemId { get; private set; }
	public bool SupressClickAction { get; private set; }
    protected override GameObject FindTarget() {
        UIResearchWindow researchWindow = WindowsManager.Instance.ActiveWindow as UIResearchWindow;
        if (researchWindow != null) {
            UIResearchTreeNode researchWidget = researchWindow.ResearchTree.FindResearchWidget(this.ResearchItemId);
            if (researchWidget != null) {
                return researchWidget.MainButton.gameObject;
            }
        }
        return null;
    }

    protected override Camera FindCamera() {
        // The camera comes from any active window, not only from a research window.
        UIBaseWindow activeWindow = WindowsManager.Instance.ActiveWindow;
        if (activeWindow != null) {
            return activeWindow.WindowCamera;
        }
        return null;
    }
    protected override TutorialArrowStyle GetArrowStyle() {
        return TutorialArrowStyle.Left;
    }
    protected override float GetFocusSize() {
        if (SupressClickAction)
            return 10f;
        return 0.1f;
    }
    protected override float GetButtonSize() {
        if (SupressClickAction)
            return 10f;
        return 0.1f;
    }
    protected override void ClickAction() {
        if(!SupressClickAction)
            base.ClickAction();
    }
}
