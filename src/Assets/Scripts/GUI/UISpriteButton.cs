/*
 * A button whose look is set by a sprite name chosen by style name. SetStyle searches the styles
 * set in the inspector first, then the five built-in ones. An inspector style therefore overrides
 * a built-in style of the same name, and an unknown name leaves the sprite unchanged.
 */
using UnityEngine;

public class UISpriteButton : UIBaseButton
{
    public const string RED_STYLE_NAME = "red";
    public const string GREEN_STYLE_NAME = "green";
    public const string BLUE_STYLE_NAME = "blue";
    public const string YELLOW_STYLE_NAME = "yellow";
    public const string GRAY_STYLE_NAME = "gray";

    [SerializeField] private UISprite m_Sprite;
    [SerializeField] private UISpriteButtonStyle[] m_Styles;

    /// <summary>
    /// Fallback table, consulted only when no inspector style matches.
    /// </summary>
    private static readonly UISpriteButtonStyle[] BUILTIN_STYLES = new UISpriteButtonStyle[]
    {
        new UISpriteButtonStyle(RED_STYLE_NAME, "red_button"),
        new UISpriteButtonStyle(GREEN_STYLE_NAME, "green_button"),
        new UISpriteButtonStyle(BLUE_STYLE_NAME, "blue_button"),
        new UISpriteButtonStyle(YELLOW_STYLE_NAME, "gold_button"),
        new UISpriteButtonStyle(GRAY_STYLE_NAME, "grey_button")
    };

    public void SetStyle(string styleName)
    {
        for (int i = 0; i < m_Styles.Length; i++)
        {
            if (m_Styles[i].m_StyleName == styleName)
            {
                m_Sprite.spriteName = m_Styles[i].m_SpriteName;
                return;
            }
        }

        for (int i = 0; i < BUILTIN_STYLES.Length; i++)
        {
            if (BUILTIN_STYLES[i].m_StyleName == styleName)
            {
                m_Sprite.spriteName = BUILTIN_STYLES[i].m_SpriteName;
                return;
            }
        }
    }
}

/// <summary>
/// A serializable pair of style name and sprite name, so m_Styles can be filled in the inspector.
/// </summary>
[System.Serializable]
public class UISpriteButtonStyle
{
    public string m_StyleName;
    public string m_SpriteName;

    public UISpriteButtonStyle()
    {
    }

    public UISpriteButtonStyle(string styleName, string spriteName)
    {
        m_StyleName = styleName;
        m_SpriteName = spriteName;
    }
}
