/*
 * Draws one connecting line of the research tree. Setting Size puts the sign of each axis on this
 * object's scale and the magnitude on its child named "Sprite", so negative sizes mirror the line.
 * SpriteType chooses which line sprite is drawn.
 */
using UnityEngine;

public class UIResearchTreeEdge : MonoBehaviour
{
    [SerializeField]
    private UISprite m_Sprite;
    private Vector2 m_Size;
    private int m_SpriteType;

    public UISprite Sprite
    {
        get { return this.m_Sprite; }
    }

    public Vector2 Size
    {
        get
        {
            return this.m_Size;
        }
        set
        {
            this.m_Size = value;
            OnSizeChanged();
        }
    }

    public int SpriteType
    {
        get
        {
            return this.m_SpriteType;
        }
        set
        {
            this.m_SpriteType = value;
            OnSpriteTypeChanged();
        }
    }

    private void OnSizeChanged()
    {
        var t = base.GetComponent<Transform>();
        // Example: size (-3, 2) gives this transform scale (-1, 1) and the child scale (3, 2).
        // Mathf.Sign returns 1 for zero, so a zero axis is not mirrored.
        t.localScale = new Vector3(Mathf.Sign(this.m_Size.x), Mathf.Sign(this.m_Size.y));
        
        var t1 = t.Find("Sprite");

        if (t1)
        {
            t1.localScale = new Vector3(Mathf.Abs(this.m_Size.x), Mathf.Abs(this.m_Size.y));
        }
    }

    private void OnSpriteTypeChanged()
    {
        string spriteName;

        // Types 1 to 3 each have their own sprite; any other value falls back to the first.
        switch(this.m_SpriteType)
        {
            case 1:
                spriteName = "research_line1";
                break;
            case 2:
                spriteName = "research_line2";
                break;
            case 3:
                spriteName = "research_line3";
                break;
            default:
                spriteName = "research_line1";
                break;
        }

        this.Sprite.spriteName = spriteName;
    }
}
