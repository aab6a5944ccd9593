/*
 * Asks the active research window's tree to focus the given research item, then completes as
 * succeeded even when no research window is open.
 */
using UnityEngine;

public class PhaseFocusResearchWindowItem : TutorialPhase {
    public PhaseFocusResearchWindowItem(int researchItemId) {
        ResearchItemId = researchItemId;
    }
	public int ResearchItemId { get; private set; }

	protected override void OnStarted() {
        UIResearchWindow researchWindow = WindowsManager.Instance.ActiveWindow as UIResearchWindow;
        if (researchWindow != null) {
            researchWindow.ResearchTree.FocusResearch(this.ResearchItemId, false, 0f);
        }
        this.Complete(true);
    }
}
