/*
 * A tooltip window that shows text with a character portrait and name. A full-screen plane closes
 * it on click, and the same plane is exposed as the default button.
 */
using UnityEngine;

public class UITooltipWindow : UIBaseWindow, IDefaultButtonContainer {
    
  /// <summary>
  /// Exposes the full-screen plane through IDefaultButtonContainer.
  /// </summary>
  public UIBaseButton DefaultButton {
    get { return m_screenPlane; }
  }

  [SerializeField]
  private UIBaseButton m_screenPlane;

  [SerializeField]
  private UILabel m_textLabel;

  [SerializeField]
  private UIBaseImage m_CharacterImage;

  [SerializeField]
  private UILabel m_CharacterNameLabel;

  public class ContextData {
    public string m_Text;
    public int m_CharacterId;
  }

  protected override void OnOpened(object context) {
    var data = context as ContextData;
    m_textLabel.text = data.m_Text;
    // The character id is used both as the portrait texture id and as the item id for the name.
    m_CharacterImage.TextureId = data.m_CharacterId;

    if (m_screenPlane != null) {
      m_screenPlane.OnButtonClick += OnCloseWindowButtonClicked;
    }

    BaseItem character = PrefabData<ItemManager>.Instance.GetItem (data.m_CharacterId);
    // If no item is found, the name label keeps whatever text it had before.
    if (character != null) {
      m_CharacterNameLabel.text = LocMan.GetStr (character.m_itemNameKey);
    }
  }

  protected override void OnClosed() {
    if (m_screenPlane != null) {
      m_screenPlane.OnButtonClick -= OnCloseWindowButtonClicked;
    }
  }

  private void OnCloseWindowButtonClicked(UIBaseControl obj) {
    Close();
  }
}
