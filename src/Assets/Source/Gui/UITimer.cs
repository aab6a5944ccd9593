/*
 * Writes a time value into a label in the format chosen by m_Format, or shows the localized
 * infinity text, and colors the label normal or highlighted. If no time label is assigned, Awake
 * takes the UILabel on the same object. Every method does nothing while the label is missing.
 */
using Drameren;
using UnityEngine;

public class UITimer : MonoBehaviour
{
	[SerializeField]
	private UILabel m_CaptionLabel;

	public UILabel m_TimeLabel;

	public UITimerFormat m_Format;

	public Color m_NormalColor = new Color(1f, 1f, 1f);

	/// <summary>
	/// The default highlight is the color (140,178,0) on a 0 to 255 scale.
	/// </summary>
	public Color m_HighlightColor = new Color(140f / 255f, 178f / 255f, 0f);

	public UILabel CaptionLabel
	{
		get
		{
			return this.m_CaptionLabel;
		}
	}

	private void Awake()
	{
		if (this.m_TimeLabel == null)
		{
			this.m_TimeLabel = base.GetComponent<UILabel>();
		}
	}

	public virtual void UpdateTime(float time)
	{
		if (this.m_TimeLabel)
		{
			string text;
			if (this.m_Format == UITimerFormat.DHMS_Symbols)
			{
				text = Tools.GetTimeFormat2(time);
			}
			else if (this.m_Format == UITimerFormat.HHMM_Colon)
			{
				text = Tools.GetHHMMtime(time);
			}
			else if (this.m_Format == UITimerFormat.HHMMSS_Colon)
			{
				text = Tools.GetHHMMSStime(time);
			}
			else
			{
				// Any other format value clears the label.
				text = string.Empty;
			}
			this.m_TimeLabel.text = text;
		}
	}

	public void DisplayInfinity()
	{
		if (this.m_TimeLabel)
		{
			this.m_TimeLabel.text = LocMan.GetStr("label_infinity");
		}
	}

	public virtual void UpdateHighlight(bool highlight)
	{
		if (this.m_TimeLabel)
		{
			this.m_TimeLabel.color = ((!highlight) ? this.m_NormalColor : this.m_HighlightColor);
		}
	}
}
