using UnityEngine;

// The tutorial's arrow: points at its target from the side its style names, following the target on screen.
public class UITutorialArrow : MonoBehaviour
{
    public Transform TrackingObject { get; set; }

    public Camera TrackingCamera { get; set; }

    public object Userdata { get; set; }

    public TutorialArrowStyle Style { get; set; }

    public Vector2 ViewportOffset { get; set; }

    private void LateUpdate()
    {
        UITutorialButton.Track(transform, TrackingObject, TrackingCamera, ViewportOffset);
        float angle = Style == TutorialArrowStyle.Left ? -90f : Style == TutorialArrowStyle.Right ? 90f : Style == TutorialArrowStyle.Up ? 180f : 0f;
        transform.localRotation = Quaternion.Euler(0f, 0f, angle);
    }
}
