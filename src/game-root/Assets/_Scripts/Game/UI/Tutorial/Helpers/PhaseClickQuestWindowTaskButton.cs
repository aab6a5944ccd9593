/*
 * Targets the guide button of the first quest task panel whose task is not completed. When the
 * click happens, the step closes the quest window.
 */
using UnityEngine;
using System.Linq;

public class PhaseClickQuestWindowTaskButton : PhaseClick {
    protected override GameObject FindTarget(){
        UIQuestWindow questWindow = WindowsManager.Instance.ActiveWindow as UIQuestWindow;
        if (questWindow != null){
            UIQuestTaskPanel questTaskPanel = questWindow.TaskPanels.FirstOrDefault(p => p.Task.State != QuestTaskState.Completed);
            if (questTaskPanel != null){
                return questTaskPanel.GuideButton.gameObject;
            }
        }
        return null;
    }
    protected override Camera FindCamera(){
        UIQuestWindow questWindow = WindowsManager.Instance.ActiveWindow as UIQuestWindow;
        if (questWindow != null)  {
            return questWindow.WindowCamera;
        }
        return null;
    }
    /// <summary>
    /// Replaces the base click action with closing the quest window, and only if it is still the
    /// active window; the base action is never called.
    /// </summary>
    protected override void ClickAction(){
        UIQuestWindow questWindow = WindowsManager.Instance.ActiveWindow as UIQuestWindow;
        if (questWindow != null)  {
            questWindow.Close();
        }
    }
    protected override TutorialArrowStyle GetArrowStyle(){
        return TutorialArrowStyle.Left;
    }
}
