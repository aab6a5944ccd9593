using UnityEngine;

// A label that shows a time left as days, hours, minutes and seconds.
public class TimeLabelDHMS : MonoBehaviour
{
	[SerializeField]
	private UILabel m_Label;

	public void SetTime(float seconds)
	{
		if (m_Label == null)
		{
			m_Label = GetComponentInChildren<UILabel>();
		}
		if (m_Label != null)
		{
			m_Label.text = Drameren.Tools.GetTimeBankFormat(Mathf.Max(0f, Mathf.Ceil(seconds)));
		}
	}
}
