/*
 * A message window that shows a character portrait and name, a header, a message and an optional
 * action button, all taken from a ContextData passed in when it opens. The callbacks are stored
 * when the window opens. The action callback runs after the window is closed by the action button.
 * The close callback runs from OnClosed, so it fires however the window closes.
 */
using System;
using UnityEngine;

public class UIInfoWindow : UIBaseWindow {

  public class ContextData {
    /// <summary>
    /// Item id used for both the portrait texture and the name lookup.
    /// </summary>
    public int m_CharacterItemId = 381;
    public string m_Message;
    public string m_Header;
    public System.Action m_ButtonAction;
    public System.Action m_CloseAction;
    public string m_ButtonText;
  }

  [SerializeField]
  private UIBaseImage m_CharacterImage;

  [SerializeField]
  private UILabel m_CharacterLabel;

  [SerializeField]
  private UILabel m_HeaderLabel;

  [SerializeField]
  private UIWindowCaption m_WindowCaption;

  [SerializeField]
  private UILabel m_MessageLabel;

  [SerializeField]
  private UILabel m_ActionButtonLabel;

  [SerializeField]
  private UIBaseButton m_ActionButton;

  [SerializeField]
  private UIBaseButton m_CloseButton;

  [SerializeField]
  private GameObject m_ActionButtonContainer;

  private System.Action m_ActionButtonAction;

  private System.Action m_CloseAction;

  protected override void OnOpened(object baseContext) {
    base.OnOpened(baseContext);

    ContextData context = baseContext as ContextData;

    // If the context is missing or of another type, every label is left as it was, and the
    // callbacks keep their values from the previous opening.
    if (context != null) {

      BaseItem character = PrefabData<ItemManager>.Instance.GetItem(context.m_CharacterItemId);

      if (m_CharacterImage != null)
        m_CharacterImage.TextureId = context.m_CharacterItemId;

      if (m_CharacterLabel != null)
        m_CharacterLabel.text = character != null ? LocMan.GetStr(character.m_itemNameKey) : string.Empty;

      if (m_MessageLabel != null)
        m_MessageLabel.text = context.m_Message;

      if (m_HeaderLabel != null)
        m_HeaderLabel.text = context.m_Header;

      if (m_WindowCaption != null)
        m_WindowCaption.SetText(context.m_Header);

      if (m_ActionButtonLabel != null)
        m_ActionButtonLabel.text = context.m_ButtonText;

      m_ActionButtonAction = context.m_ButtonAction;

      m_CloseAction = context.m_CloseAction;

      if (m_ActionButtonContainer != null)
        m_ActionButtonContainer.SetActive(m_ActionButtonAction != null);

    }

    // The buttons are subscribed even when there is no context.
    if (m_ActionButton != null)
      m_ActionButton.OnButtonClick += OnActionButtonClicked;

    if (m_CloseButton != null)
      m_CloseButton.OnButtonClick += OnCloseButtonClicked;
  }

  protected override void OnClosed() {
    base.OnClosed();
    if (m_CloseAction != null) m_CloseAction();
  }

  private void OnActionButtonClicked(UIBaseControl sender) {
    Close();

    if (m_ActionButtonAction != null)
      m_ActionButtonAction();
  }

  private void OnCloseButtonClicked(UIBaseControl sender) {
    // Cancels any pending queued actions before the window closes.
    ActionQueue.CancelActionQueue();
    Close();        
  }
}
