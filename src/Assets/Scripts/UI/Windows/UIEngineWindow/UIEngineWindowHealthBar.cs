using UnityEngine;

// The durability bar of the engine window: the durability left of the maximum, and in front of it what a
// repair would restore or what an upgrade would bring.
public class UIEngineWindowHealthBar : MonoBehaviour
{
	[SerializeField] private UISpriteSlider m_Bar;
	[SerializeField] private UISpriteSlider m_PreviewBar;
	[SerializeField] private UILabel m_ValueLabel;

	public void DisplayNormalContent(int maxDurability, int durability)
	{
		Display(maxDurability, durability, durability, durability.ToString());
	}

	public void DisplayHealContent(int maxDurability, int durability, int healPoints)
	{
		int healed = Mathf.Min(maxDurability, durability + healPoints);
		Display(maxDurability, durability, healed, healPoints > 0 ? string.Format("{0} (+{1})", durability, healed - durability) : durability.ToString());
	}

	public void DisplayModificationContent(int newMaxDurability, int maxDurability, int newDurability)
	{
		int max = Mathf.Max(newMaxDurability, maxDurability);
		int gain = newMaxDurability - maxDurability;
		Display(max, Mathf.Min(newDurability, newMaxDurability - Mathf.Max(0, gain)), newDurability, gain > 0 ? string.Format("{0} (+{1})", newMaxDurability, gain) : newMaxDurability.ToString());
	}

	private void Display(int max, int current, int preview, string text)
	{
		if (m_Bar != null)
		{
			m_Bar.Value = max > 0 ? (float)current / max : 0f;
		}
		if (m_PreviewBar != null)
		{
			m_PreviewBar.Value = max > 0 ? (float)preview / max : 0f;
		}
		if (m_ValueLabel != null)
		{
			m_ValueLabel.text = max > 0 ? text : string.Empty;
		}
	}
}
