using UnityEngine;

// The coffee event's progress: the player's value against the threshold of the best reward of the current level.
public class UICoffeLocationProgress : MonoBehaviour
{
	[SerializeField]
	private UISlider m_Slider;

	[SerializeField]
	private UILabel m_ValueLabel;

	public void Display(Location location)
	{
		int value = location.VictoryCondition.PlayerValue;
		int max = 0;
		foreach (LocationLevelReward reward in location.CurrentLevelParameters.m_Rewards)
		{
			max = Mathf.Max(max, reward.m_MinPlayerValue);
		}
		if (m_Slider != null)
		{
			m_Slider.sliderValue = max > 0 ? Mathf.Clamp01((float)value / max) : 1f;
		}
		if (m_ValueLabel != null)
		{
			m_ValueLabel.text = string.Format("{0}/{1}", value, max);
		}
	}
}
