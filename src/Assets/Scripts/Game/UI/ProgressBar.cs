/*
 * Sets the slider value and the label text together; both references come from the inspector.
 */
using UnityEngine;

public class ProgressBar : MonoBehaviour
{
	public void ChangeProgress(float progress, string text)
	{
		this.m_slider.sliderValue = progress;
		this.m_label.text = text;
	}

	[SerializeField]
	private UISlider m_slider;

	[SerializeField]
	private UILabel m_label;
}
