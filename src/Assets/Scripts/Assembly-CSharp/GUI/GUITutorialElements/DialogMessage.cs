using UnityEngine;

/// A speech bubble of the dialog window: a localised text that fades in and out with its widgets.
public class DialogMessage : MonoBehaviour
{
	[SerializeField] private UILabel m_Label;
	[SerializeField] private UIWidget[] m_Widgets = new UIWidget[0];

	private float m_Alpha = 1f;

	public float Alpha
	{
		get { return m_Alpha; }
		set
		{
			m_Alpha = value;
			if (m_Label != null)
			{
				m_Label.alpha = value;
			}
			foreach (UIWidget widget in m_Widgets)
			{
				if (widget != null)
				{
					widget.alpha = value;
				}
			}
		}
	}

	public void SetTextKey(string key)
	{
		if (m_Label != null)
		{
			m_Label.text = LocMan.GetStr(key);
		}
	}
}
