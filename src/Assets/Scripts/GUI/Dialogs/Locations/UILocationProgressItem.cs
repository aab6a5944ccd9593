/*
 * One segment of the location progress bar, made of a label, three back/front sprite pairs for the
 * left, middle and right ends, and an enabled/disabled star. Awake looks up these parts by child
 * name. SetSegmentType activates only the pair matching the type, SetProgress fills the front
 * sprites and picks the star, and SetMessage writes the label. The stored type decides whether the
 * label and star show, so it must be set before the other two calls.
 */
using UnityEngine;

public class UILocationProgressItem : MonoBehaviour
{
    public enum SegmentType
    {
        Left,
        Middle,
        Right,
    }

    /// <summary>
    /// These are child object names looked up in Awake. Renaming a child in the prefab leaves its
    /// field null, and the matching setter then skips it.
    /// </summary>
    private const string NAME_LABEL = "Label Message";

    private const string BACK_LEFT = "Sprite Back Left";
    private const string BACK_MIDDLE = "Sprite Back Middle";
    private const string BACK_RIGHT = "Sprite Back Right";

    private const string FRONT_LEFT = "Sprite Front Left";
    private const string FRONT_MIDDLE = "Sprite Front Middle";
    private const string FRONT_RIGHT = "Sprite Front Right";

    private const string STAR_ENABLED = "Sprite Star Enabled";
    private const string STAR_DISABLED = "Sprite Star Disabled";

    private UILabel m_MessageLabel;

    private UISprite m_BackLeftSprite;
    private UISprite m_BackRightSprite;
    private UISprite m_BackMiddleSprite;

    private UISprite m_FrontLeftSprite;
    private UISprite m_FrontRightSprite;
    private UISprite m_FrontMiddleSprite;

    private UISprite m_StarEnabledSprite;
    private UISprite m_StarDisabledSprite;

    private SegmentType m_SegmentType;

    /// <summary>
    /// Unity runs Awake when an active object is instantiated, which is how the references exist
    /// before UILocationProgress calls the setters right after Instantiate.
    /// </summary>
    public void Awake()
    {
        var t = GetComponent<Transform>();

        m_MessageLabel = FindChild<UILabel>(t, NAME_LABEL);

        m_BackLeftSprite = FindChild<UISprite>(t, BACK_LEFT); 
        m_BackMiddleSprite = FindChild<UISprite>(t, BACK_MIDDLE);
        m_BackRightSprite = FindChild<UISprite>(t, BACK_RIGHT);

        m_FrontLeftSprite = FindChild<UISprite>(t, FRONT_LEFT);
        m_FrontMiddleSprite = FindChild<UISprite>(t, FRONT_MIDDLE);
        m_FrontRightSprite = FindChild<UISprite>(t, FRONT_RIGHT);

        m_StarEnabledSprite = FindChild<UISprite>(t, STAR_ENABLED);
        m_StarDisabledSprite = FindChild<UISprite>(t, STAR_DISABLED);
    }

    /// <summary>
    /// Looks among the container's children by name and returns null when no such child exists or
    /// it has no T component.
    /// </summary>
    private T FindChild<T>(Transform container, string name) where T : Component
    {
        var result = container.FindChild(name);
        if (result)
        {
            return result.GetComponent<T>();
        }

        return null;
    }

    public void SetMessage(string message)
    {
        if (m_MessageLabel)
        {
            // The Right end segment never shows its label, even though the text is still written.
            var isVisible = m_SegmentType != SegmentType.Right;

            m_MessageLabel.gameObject.SetActive(isVisible);
            m_MessageLabel.text = message;
        }
    }

    /// <summary>
    /// Exactly the back and front sprites matching the type stay active; missing sprites are
    /// skipped.
    /// </summary>
    public void SetSegmentType(SegmentType segmentType)
    {
        m_SegmentType = segmentType;

        if (m_BackLeftSprite)
        {
            m_BackLeftSprite.gameObject.SetActive(segmentType == SegmentType.Left);
        }

        if (m_BackMiddleSprite)
        {
            m_BackMiddleSprite.gameObject.SetActive(segmentType == SegmentType.Middle);
        }

        if (m_BackRightSprite)
        {
            m_BackRightSprite.gameObject.SetActive(segmentType == SegmentType.Right);
        }

        if (m_FrontLeftSprite)
        {
            m_FrontLeftSprite.gameObject.SetActive(segmentType == SegmentType.Left);
        }

        if (m_FrontMiddleSprite)
        {
            m_FrontMiddleSprite.gameObject.SetActive(segmentType == SegmentType.Middle);
        }

        if (m_FrontRightSprite)
        {
            m_FrontRightSprite.gameObject.SetActive(segmentType == SegmentType.Right);
        }
    }
    public void SetProgress(float progress)
    {
        // All three front sprites get the fill, including inactive ones, so a later type change
        // keeps the current fill.
        if (m_FrontLeftSprite)
        {
            m_FrontLeftSprite.fillAmount = progress;
        }

        if (m_FrontMiddleSprite)
        {
            m_FrontMiddleSprite.fillAmount = progress;
        }

        if (m_FrontRightSprite)
        {
            m_FrontRightSprite.fillAmount = progress;
        }

        var isVisible = m_SegmentType != SegmentType.Right;
        // The star counts as earned only at full fill. For example, 0.4 on a Middle segment shows
        // the disabled star and 1 shows the enabled one, while a Right segment shows neither.
        var isEnabled = progress >= 1f;

        if (m_StarEnabledSprite)
        {
            m_StarEnabledSprite.gameObject.SetActive(isVisible && isEnabled);
        }

        if (m_StarDisabledSprite)
        {
            m_StarDisabledSprite.gameObject.SetActive(isVisible && !isEnabled);
        }
    }
}
