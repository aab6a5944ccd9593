/*
 * A variant of the message window whose buttons are built at run time from a list of ButtonData.
 * Each button is created from a prefab inside a grid. Clicking a button closes every window and
 * then runs that button's action. A separate close button cancels the action queue and closes only
 * this window.
 */
using DG.Tweening;
using Drameren;
using System.Collections.Generic;
using UnityEngine;

public class UIInfoWindowEx : UIBaseWindow {

  #region Context
  public class ContextData{
    public int m_CharacterItemId = 381;
    public string m_Message;
    public List<UIInfoWindowExButton.ButtonData> m_Buttons = new List<UIInfoWindowExButton.ButtonData>();
  };
  #endregion

  #region Interal
  [SerializeField]
  private UIBaseImage m_CharacterImage;

  [SerializeField]
  private UILabel m_CharacterLabel;

  [SerializeField]
  private UILabel m_MessageLabel;

  [SerializeField]
  private UIGridPlus m_ButtonsGrid;

  [SerializeField]
  private GameObject m_ButtonPrefab;

  [SerializeField]
  private UIBaseButton m_CroseButton;

  private ContextData m_Context;

  #endregion

  #region Methods

  protected override void OnOpened (object baseContext){
    base.OnOpened (baseContext);

    // Every step below assumes the context is a ContextData.
    m_Context = baseContext as ContextData;

    var character = PrefabData<ItemManager>.Instance.GetItem (m_Context.m_CharacterItemId);
    if (m_CharacterImage != null)
      m_CharacterImage.TextureId = m_Context.m_CharacterItemId;

    if (m_CharacterLabel != null)
      m_CharacterLabel.text = character != null ? LocMan.GetStr (character.m_itemNameKey) : string.Empty;

    if (m_MessageLabel != null)
      m_MessageLabel.text = m_Context.m_Message;

    if (m_CroseButton != null)
      m_CroseButton.OnButtonClick += OnCloseButtonClicked;

    // Removes the buttons from any earlier opening, so each opening starts with an empty grid.
    Tools.DestroyAllChildren (m_ButtonsGrid.gameObject);

    for (int i = 0; i < m_Context.m_Buttons.Count; i++) {
      UIInfoWindowExButton button = Tools.Instantiate (m_ButtonPrefab, m_ButtonsGrid.gameObject).GetComponent<UIInfoWindowExButton>();
      // A prefab instance without the button component is skipped.
      if (button != null) {
        button.Init (m_Context.m_Buttons [i]);
        if (m_Context.m_Buttons [i].m_ButtonAction != null) {
          // Copies the delegate into a local, so the handler holds this entry's action and does
          // not read the list again when clicked.
          UIInfoWindowExButton.ButtonData.ButtonAction act = m_Context.m_Buttons [i].m_ButtonAction;
          // Buttons with no action get no click handler and do nothing.
          button.m_BaseButton.OnButtonClick += (UIBaseControl a) => {
            WindowsManager.Instance.CloseAllWindows();
            act();
          };
        }
      }
    }
    // Lays out the grid again after the children change.
    m_ButtonsGrid.Reposition ();
  }

  private void OnCloseButtonClicked (UIBaseControl sender){
    ActionQueue.CancelActionQueue();
    Close();        
  }

  #endregion
}
