using UnityEngine;

// The shield over a road of the mine window that is to be built or is being built.
public class UIMineWindowBuildRoadShield : MonoBehaviour
{
	public UILabel m_ShieldLabel;
	public GameObject m_BlueBackground;
	public GameObject m_GreenBackground;

	public void ShowBlueBackground()
	{
		SetBackground(true);
	}

	public void ShowGreenBackground()
	{
		SetBackground(false);
	}

	private void SetBackground(bool blue)
	{
		if (m_BlueBackground != null)
		{
			m_BlueBackground.SetActive(blue);
		}
		if (m_GreenBackground != null)
		{
			m_GreenBackground.SetActive(!blue);
		}
	}
}
