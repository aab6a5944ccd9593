using UnityEngine;

// The bottom HUD panel with the player's transport, shown on the global map.
public class BottomEnginesPanel : MonoBehaviour
{
	public void ShowPanel()
	{
		gameObject.SetActive(true);
	}

	public void HidePanel()
	{
		gameObject.SetActive(false);
	}
}
