// Stand-in for NGUI (not rebuilt): keeps an object at a side of the screen; with no screen to
// measure here it only keeps its settings.
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
	public Camera uiCamera;
	public Vector2 relativeOffset = Vector2.zero;
}
