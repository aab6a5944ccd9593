/*
 * Floating text appears at a world position, drifts 50 screen units up while fading out over 1.5
 * seconds, then destroys itself. Create instantiates the prefab under the info layer, and Emit
 * sets the text and starts both tweens.
 */
using System;
using UnityEngine;

public class UIDropPopup : UIWorldAnchor
{
    private const float ANIMATION_DURATION = 1.5f;
    private const float ANIMATION_OFFSET = 50f;

    [SerializeField]
    private UILabel m_Label;

    public float Opacity
    {
        get
        {
            return m_Label.color.a;
        }
        set
        {
            // Setting opacity also resets the label colour to white; the value is clamped to 0..1.
            var color = new Color(1f, 1f, 1f, Mathf.Clamp01(value));
            m_Label.color = color;
        }
    }

    public void Emit(Vector3 position, string text)
    {
        m_Label.text = text;

        // Clearing the anchor makes WorldOffset alone the position, and the screen offset restarts
        // at zero for the rise.
        WorldAnchor = null;
        WorldOffset = position;
        ScreenOffset = Vector3.zero;
        Opacity = 1f;
        
        var moveAnimation = DG.Tweening.DOTween.To(() => ScreenOffset, x => ScreenOffset = x, new Vector3(0, ANIMATION_OFFSET), ANIMATION_DURATION);
        // SetAs copies the move tween's settings to the fade. The fade runs on the normal update
        // and follows time scale, and its completion destroys the popup.
        DG.Tweening.DOTween.To(() => Opacity, x => Opacity = x, 0f, ANIMATION_DURATION).SetAs(moveAnimation).SetEase(DG.Tweening.Ease.Unset).SetUpdate(DG.Tweening.UpdateType.Normal, false)
            .OnComplete(OnAnimationCompleted);  
    }

    private void OnAnimationCompleted()
    {
        if (gameObject != null)
            Destroy(gameObject);
    }

    public static UIDropPopup Create()
    {
        var prefab = DynamicContentProvider.Load("Prefabs/GUI/DropPopup") as GameObject;

        var instance = UnityEngine.Object.Instantiate(prefab) as GameObject;
        // Setting transform.parent keeps the world scale, so localScale is reset to one
        // afterwards.
        instance.transform.parent = GUIManager.Instance.GetLayer(InterfaceLayer.InfoLayer).transform;
        instance.transform.localScale = Vector3.one;
        return instance.GetComponent<UIDropPopup>();
    }
}
