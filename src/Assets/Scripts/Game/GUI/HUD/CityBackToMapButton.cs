/*
 * Slides the back-to-map button over one second between a shown and a hidden local position. In
 * the default location it appears when the city screen opens, and hides when the screen closes or
 * the button is clicked. In any other location it is shown at wake and stays there.
 */
using DG.Tweening;

using UnityEngine;

public class CityBackToMapButton : MonoBehaviour
{
	public UIBaseButton m_Button;

	public bool m_IsVisible;

	private void Awake()
	{
		if (GameManager.LocationItemId == Location.DEFAULT_ITEM_ID)
		{
			m_Button.OnButtonClick += OnButtonClick;
			CityScreenManager.Instance.OnEnableCityScreen += OnEnableCityScreen;
		}
		else
		{
			ShowPanel();
		}
	}

	private void OnEnableCityScreen(CityScreenLogic arg1, bool enable)
	{
		if (enable)
		{
			ShowPanel();
		}
		else
		{
			HidePanel();
		}
	}

	private void OnButtonClick(UIBaseControl obj)
	{
		HidePanel();
	}

	private void ShowPanel()
	{
		var destination = new Vector3(-298, 100, 40);
		Move(destination);
	}

	private void HidePanel()
	{
		var destination = new Vector3(-70, 100, 40);
		Move(destination);
	}

	private Tween Move(Vector3 destination)
	{
		return (this.SavedDOLocalMove(destination, 1.0f));
	}

	private Tween Rotate(Vector3 destination)
	{
		return (this.SavedDOLocalRotation(destination, 1.0f));
	}
}
