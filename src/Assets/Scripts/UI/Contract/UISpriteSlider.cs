using UnityEngine;

// A bar drawn by a filled sprite: its value (0..1) is the sprite's fill, its colour the sprite's colour.
public class UISpriteSlider : MonoBehaviour
{
    [SerializeField]
    private UISprite m_Foreground;

    private UISprite Foreground
    {
        get
        {
            if (m_Foreground == null)
            {
                m_Foreground = GetComponentInChildren<UISprite>();
            }
            return m_Foreground;
        }
    }

    public float Value
    {
        get { return Foreground != null ? Foreground.fillAmount : 0f; }
        set { if (Foreground != null) Foreground.fillAmount = value; }
    }

    public Color Color
    {
        get { return Foreground != null ? Foreground.color : Color.white; }
        set { if (Foreground != null) Foreground.color = value; }
    }
}
