/*
 * Styles a dynamic dialog button from its ButtonData: the color type chooses the sprite name and
 * the text goes to the label.
 */
using UnityEngine;

public class UIInfoWindowExButton : MonoBehaviour {

  /// <summary>
  /// Holds a button's text, its click callback and its color type. UIInfoWindowEx reads
  /// m_ButtonAction to attach the click handler.
  /// </summary>
  public class ButtonData{
    public string m_ButtonText;
    public delegate void ButtonAction();
    public ButtonAction m_ButtonAction;
    public ButtonType m_ButtonType;
    public enum ButtonType{
      green,
      red,
      gold,
      blue,
      grey
    }
  };

  public UIBaseButton m_BaseButton;
  public UISprite m_Sprite;
  public UILabel mLabel;
    
  public void Init(ButtonData data){
    // A value outside the five listed cases leaves the sprite unchanged.
    switch(data.m_ButtonType){
    case ButtonData.ButtonType.blue:
      m_Sprite.spriteName = "blue_button";
      break;
    case ButtonData.ButtonType.gold:
      m_Sprite.spriteName = "gold_button";
      break;
    case ButtonData.ButtonType.grey:
      m_Sprite.spriteName = "grey_button";
      break;
    case ButtonData.ButtonType.red:
      m_Sprite.spriteName = "red_button";
      break;
    case ButtonData.ButtonType.green:
      m_Sprite.spriteName = "green_button";
      break;
    }
    mLabel.text = data.m_ButtonText;
  }
}
