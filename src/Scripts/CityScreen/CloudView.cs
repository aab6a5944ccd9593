using UnityEngine;

/// <summary>
/// Облако над закрытой частью экрана: исчезает при открытии участка или становится прозрачным.
/// </summary>
public class CloudView : MonoBehaviour
{
    private const float FADE_TIME = 1f;
    private const float TRANSPARENT_ALPHA = 0.5f;

    public tk2dSprite m_Sprite;

    private float m_TargetAlpha = 1f;
    private bool m_Dying;

    private tk2dSprite Sprite
    {
        get { return m_Sprite ?? (m_Sprite = GetComponentInChildren<tk2dSprite>()); }
    }

    public void SetSprite(string spriteName)
    {
        if (Sprite != null)
        {
            Sprite.SetSprite(spriteName);
        }
    }

    public void SetTransparent()
    {
        m_TargetAlpha = Mathf.Min(m_TargetAlpha, TRANSPARENT_ALPHA);
    }

    public void Clear(bool forced)
    {
        m_TargetAlpha = 0f;
        m_Dying = true;
        if (forced || Sprite == null)
        {
            Destroy(gameObject);
        }
    }

    private void Update()
    {
        if (Sprite == null)
        {
            return;
        }
        Color color = Sprite.color;
        color.a = Mathf.MoveTowards(color.a, m_TargetAlpha, Time.deltaTime / FADE_TIME);
        Sprite.color = color;
        if (m_Dying && color.a <= 0f)
        {
            Destroy(gameObject);
        }
    }
}
