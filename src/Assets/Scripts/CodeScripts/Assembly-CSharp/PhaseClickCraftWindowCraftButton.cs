/*
 * Tutorial click step that points at the action button of one item's entry in the craft window's
 * item selector, seen through that window's camera. The item is fetched by id from the item
 * manager on each lookup, and no target or camera is returned while the active window is not a
 * craft window.
 */
using UnityEngine;

public class PhaseClickCraftWindowCraftButton : PhaseClick {
  public PhaseClickCraftWindowCraftButton (int itemId)
  {
    this.ItemId = itemId;
  }

  public int ItemId { get; private set; }

  protected override GameObject FindTarget ()
  {
    UICraftWindow activeWindow = WindowsManager.Instance.ActiveWindow as UICraftWindow;
    if (activeWindow != null) {
      BaseItem item = PrefabData<ItemManager>.Instance.GetItem (this.ItemId);
      UICraftWindowItemSelectorItem widget = activeWindow.ItemSelector.FindWidget (item);
      if (widget != null) {
        return widget.ActionButton.gameObject;
      }
    }
    return null;
  }

  protected override Camera FindCamera ()
  {
    UICraftWindow activeWindow = WindowsManager.Instance.ActiveWindow as UICraftWindow;
    if (activeWindow != null) {
      return activeWindow.WindowCamera;
    }
    return null;
  }

  protected override TutorialArrowStyle GetArrowStyle ()
  {
    return TutorialArrowStyle.Left;
  }
}
