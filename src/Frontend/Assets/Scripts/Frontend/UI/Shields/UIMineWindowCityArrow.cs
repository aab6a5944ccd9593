using UnityEngine;

// An arrow of the mine window pointing to a city: the city's name, and whether it is the selected one.
public class UIMineWindowCityArrow : MonoBehaviour
{
	public UILabel m_CityNameLabel;
	public GameObject m_OnContent;
	public GameObject m_OffContent;

	private bool m_IsOn;

	public string CityName
	{
		get { return m_CityNameLabel != null ? m_CityNameLabel.text : string.Empty; }
		set { if (m_CityNameLabel != null) m_CityNameLabel.text = value; }
	}

	public bool IsOn
	{
		get { return m_IsOn; }
		set
		{
			m_IsOn = value;
			if (m_OnContent != null)
			{
				m_OnContent.SetActive(value);
			}
			if (m_OffContent != null)
			{
				m_OffContent.SetActive(!value);
			}
		}
	}
}
