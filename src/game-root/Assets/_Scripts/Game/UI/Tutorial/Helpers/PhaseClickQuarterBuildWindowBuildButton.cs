/*
 * In the active building window, targets the build button of the quarter list item whose quarter
 * item id matches the one given at construction, pointed at from the left.
 */
using System.Linq;
using UnityEngine;
public class PhaseClickQuarterBuildWindowBuildButton  : PhaseClick {
    private int m_QuarterItemId;
    public PhaseClickQuarterBuildWindowBuildButton(int quarterItemId){
        m_QuarterItemId = quarterItemId;
    }
    protected override GameObject FindTarget() {
        UIBuildingWindow quarterBuildWindow = WindowsManager.Instance.ActiveWindow as UIBuildingWindow;
        if (quarterBuildWindow != null){
            // The first matching item wins; if no list item carries that id, the step has no
            // target.
            UIQarterListItem UIQarterListItem = quarterBuildWindow.ListItems.FirstOrDefault(p => p.Quarter.m_item.m_itemId == m_QuarterItemId);
            if (UIQarterListItem != null){
                return UIQarterListItem.BuildButton.gameObject;
            }
        }
        return null;
    }
    protected override Camera FindCamera(){
        UIBuildingWindow quarterBuildWindow = WindowsManager.Instance.ActiveWindow as UIBuildingWindow;
        if (quarterBuildWindow != null){
            return quarterBuildWindow.WindowCamera;
        }
        return null;
    }
    protected override TutorialArrowStyle GetArrowStyle() {
        return TutorialArrowStyle.Left;
    }
}
