using UnityEngine;

// A wagon in the technics info window's list: its name and picture.
public class UITrainsInfoVagonItem : MonoBehaviour
{
	[SerializeField] private UILabel m_ResourceNameLabel;
	[SerializeField] private UIBaseImage m_ResourceIcon;

	public UILabel ResourceNameLabel { get { return m_ResourceNameLabel; } }

	public UIBaseImage ResourceIcon { get { return m_ResourceIcon; } }
}
