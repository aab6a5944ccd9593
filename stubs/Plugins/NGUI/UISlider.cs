// Stand-in for NGUI (not rebuilt): a horizontal slider with a value from 0 to 1 that scales its
// foreground and tells its receiver when the value changes.
using UnityEngine;

public class UISlider : MonoBehaviour
{
	public Transform foreground;
	public Vector2 fullSize = Vector2.zero;
	public GameObject eventReceiver;
	public string functionName = "OnSliderChange";

	[SerializeField] float rawValue = 1f;

	public float sliderValue { get { return rawValue; } set { Set(value); } }

	void Awake()
	{
		if (foreground != null && fullSize == Vector2.zero) fullSize = foreground.localScale;
	}

	void Set(float value)
	{
		value = Mathf.Clamp01(value);
		if (value == rawValue) return;
		rawValue = value;
		if (foreground != null)
		{
			Vector3 s = foreground.localScale;
			s.x = fullSize.x * value;
			foreground.localScale = s;
		}
		if (eventReceiver != null && !string.IsNullOrEmpty(functionName)) eventReceiver.SendMessage(functionName, value, SendMessageOptions.DontRequireReceiver);
	}
}
