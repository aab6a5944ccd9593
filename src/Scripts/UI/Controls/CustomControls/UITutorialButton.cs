using UnityEngine;

// An invisible button that the tutorial lays over its target (followed from the target's camera) to catch the click.
public class UITutorialButton : UIBaseButton
{
    public Transform TrackingObject { get; set; }

    public Camera TrackingCamera { get; set; }

    public float Size { get; set; }

    private void LateUpdate()
    {
        Track(transform, TrackingObject, TrackingCamera, Vector2.zero);
        BoxCollider box = GetComponent<BoxCollider>();
        if (box == null)
        {
            box = gameObject.AddComponent<BoxCollider>();
        }
        box.size = new Vector3(Size, Size, 1f);
    }

    // Puts `self` over `target` as seen by `camera`, moved by a part of the screen's size.
    public static void Track(Transform self, Transform target, Camera camera, Vector2 viewportOffset)
    {
        Camera own = self.GetComponentInParent<Camera>();
        if (target == null || camera == null || own == null)
        {
            return;
        }
        Vector3 screen = camera.WorldToScreenPoint(target.position);
        screen.x += viewportOffset.x * Screen.width;
        screen.y += viewportOffset.y * Screen.height;
        Vector3 position = own.ScreenToWorldPoint(screen);
        self.position = new Vector3(position.x, position.y, self.position.z);
    }
}
