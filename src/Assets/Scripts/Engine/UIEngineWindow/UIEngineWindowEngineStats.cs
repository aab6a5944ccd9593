using UnityEngine;

// The engine window's figures: wagons, speed and durability, also as they would be at a chosen upgrade level.
public class UIEngineWindowEngineStats : UIDataWidget<object>
{
	[SerializeField] private UILabel m_WagonsLabel;
	[SerializeField] private UILabel m_SpeedLabel;
	[SerializeField] private UILabel m_DurabilityLabel;

	private int m_UpgradeLevel;

	protected override void OnDataChanged()
	{
		base.OnDataChanged();
		m_UpgradeLevel = 0;
		Refresh();
	}

	public void DisplayEngineUpgradeLevel(int upgradeLevel)
	{
		m_UpgradeLevel = upgradeLevel;
		Refresh();
	}

	private void Refresh()
	{
		TransportEngine engine = Data as TransportEngine;
		TransportItem engineItem = engine != null ? engine.ItemData : Data as TransportItem;
		DeviceItem device = engineItem ?? (Data is TransportWagon ? ((TransportWagon)Data).ItemData : Data as DeviceItem);
		EngineModification modification = engine != null ? engine.Modification : engineItem != null ? new EngineModification(engineItem) : null;
		EngineModificationParameters parameters = modification != null ? modification.GetParametersForLevel(Mathf.Max(m_UpgradeLevel, modification.Level)) : null;
		SetText(m_WagonsLabel, parameters != null ? parameters.m_WagonsCountLimit.ToString() : string.Empty);
		SetText(m_SpeedLabel, engineItem != null ? engineItem.m_speed.ToString() : string.Empty);
		SetText(m_DurabilityLabel, parameters != null ? parameters.m_Durability.ToString() : device != null ? device.m_Durability.ToString() : string.Empty);
	}

	private static void SetText(UILabel label, string text)
	{
		if (label != null)
		{
			label.text = text;
		}
	}
}
