using UnityEngine;

// The city screen's motion blur overlay (drawing only).
public class MotionBlurPanel : MonoBehaviour
{
}
