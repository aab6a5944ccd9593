using UnityEngine;

// The bottom HUD plate with the name of the open city and the button to its reputation.
public class BottomCityNamePanel : MonoBehaviour
{
	public UILabel m_CityNameLabel;
	public UIBaseButton m_ReputationButton;

	private CityScreenLogic m_City;

	private void Awake()
	{
		if (m_ReputationButton != null)
		{
			m_ReputationButton.OnButtonClick += OnReputationButtonClick;
		}
	}

	public void ShowPanel(CityScreenLogic city)
	{
		m_City = city;
		if (m_CityNameLabel != null)
		{
			m_CityNameLabel.text = LocMan.GetStr(city.m_item.m_itemNameKey);
		}
		gameObject.SetActive(true);
	}

	public void HidePanel()
	{
		m_City = null;
		gameObject.SetActive(false);
	}

	private void OnReputationButtonClick(UIBaseControl sender)
	{
		if (m_City != null)
		{
			WindowsManager.Instance.OpenWindow("UICityReputationWindow", m_City.CityLogic);
		}
	}
}
