/*
 * Displays a rating as a row of existing child slots: the first MaxValue children are shown, the
 * first Value of them are drawn opaque and the rest half transparent, with regular or gold
 * sprites. SetValue stores the numbers and redraws. The animation variants call it first and then
 * replay the UITweener components under one slot, or under each slot up to the value with
 * staggered delays.
 */
using UnityEngine;

public class UIEngineWindowRating : UIBaseControl
{
    #region Public properties

    public float SpritesInterval
    {
        get { return m_SpritesInterval; }
        set { m_SpritesInterval = value; }
    }

    public bool Centered
    {
        get { return m_Centered; }
        set { m_Centered = value; }
    }

    public int Value { get; private set; }

    public int MaxValue { get; private set; }

    public bool DisplayGoldSprites { get; private set; }

    #endregion

    #region Inspector fields

    [SerializeField]
    private float m_SpritesInterval = 64f;

    [SerializeField] private bool m_Centered = true;

    #endregion

    #region Private constants

    private static readonly Color OPAQUE_COLOR = new Color(1, 1, 1, 1);
    private static readonly Color SEMITRANSPARENT_COLOR = new Color(1, 1, 1, 0.5f);

    private const string REGULAR_SPRITE_NAME = "raiting";
    private const string GOLD_SPRITE_NAME = "rating_gold";

    #endregion

    #region Public methods

    /// <summary>
    /// No clamping happens here: a Value above MaxValue simply leaves every visible slot opaque.
    /// </summary>
    public void SetValue(int value, int maxValue, bool displayGoldSprites)
    {
        Value = value;
        MaxValue = maxValue;
        DisplayGoldSprites = displayGoldSprites;
        Refresh();
    }

    #endregion

    #region Action handling

    public void SetValueWithAnimation(int value, int maxValue, bool displayGoldSprites)
    {
        // Apply logical values
        SetValue(value, maxValue, displayGoldSprites);

        // Play animation for given item 
        var ratingItem = GetRatingItemForValue(value);
        // Only the slot of the last counted point animates; a value of 0 or a value above the
        // child count gives null, and then nothing animates.
        if (ratingItem != null)
        {
            var spriteTween = ratingItem.GetComponentsInChildren<UITweener>(); 
            foreach (var tween in spriteTween) {
                tween.Reset();            
                tween.Play(true);
            }
        }
    }

    public void SetValueWithAnimationSequence(int value, int maxValue, bool displayGoldSprites, float animationDelay, float animationInterval)
    {
        // Apply logical values
        SetValue(value, maxValue, displayGoldSprites);

        // Play animation for given item 
        for (int i = 0; i <= value; i++)
        {
            var ratingItem = GetRatingItemForValue(i);
            if (ratingItem != null)
            {
                // Delays grow linearly: with a delay of 0.5, an interval of 0.2 and a value of 3,
                // slots 1, 2 and 3 start at 0.7, 0.9 and 1.1, while index 0 maps to no slot.
                var animationDelayTime = animationDelay + i * animationInterval;

                var spriteTween = ratingItem.GetComponentsInChildren<UITweener>(); 
                foreach (var tween in spriteTween) {
                    // The delay is set before Reset and Play so that the restarted tween waits for
                    // it.
                    tween.delay = animationDelayTime;
                    tween.Reset();            
                    tween.Play(true);
                }
            }
        }
    }

    #endregion

    #region UI handling

    /// <summary>
    /// The number of slots comes from the hierarchy, not from MaxValue: with Value 3, MaxValue 5
    /// and six children, children 0 to 4 are visible, 0 to 2 are opaque, 3 and 4 are half
    /// transparent, and child 5 is hidden.
    /// </summary>
    public void Refresh()
    {
        var transform = GetComponent<Transform>();
        for (int i = 0; i < transform.childCount; i++)
        {
            var child = transform.GetChild(i);
            // Children are renamed "00", "01" and so on, so names follow index order.
            child.name = i.ToString("D2");
            child.gameObject.SetActiveAndUpdateWidgets(i < MaxValue);

            // A slot without a child named Sprite carrying a UISprite keeps its look but still
            // toggles its visibility.
            var spriteTransform = child.FindChild("Sprite");
            if (spriteTransform != null)
            {
                var sprite = spriteTransform.GetComponent<UISprite>();
                if (sprite != null)
                {
                    sprite.color = (i < Value) ? OPAQUE_COLOR : SEMITRANSPARENT_COLOR;
                    sprite.spriteName = DisplayGoldSprites ? GOLD_SPRITE_NAME : REGULAR_SPRITE_NAME;
                }
            }
        }

        GetComponent<Transform>().ArrangeChildren(new Vector3(m_SpritesInterval, 0), m_Centered, true);
    }

    public Transform GetRatingItemForValue(int value)
    {
        var transform = GetComponent<Transform>();
        // Values are 1-based: value 1 maps to child 0 and value n to child n-1.
        return (value > 0 && value <= transform.childCount) ? transform.GetChild(value - 1) : null;
    }

    #endregion
}
