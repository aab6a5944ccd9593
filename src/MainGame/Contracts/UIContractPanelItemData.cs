// What a contract panel shows: the contract, and why it cannot start yet (DisabledText) with the way out
// that its button offers (upgrade, build or show).
public class UIContractPanelItemData
{
	public enum DisabledPanelColorEnum
	{
		Red,
		Green
	}

	public UIContractPanelItemData()
	{
		IsStartButtonEnabled = true;
	}

	public UIContractPanelItemData(Contract contract) : this()
	{
		Contract = contract;
	}

	public Contract Contract { get; set; }

	public string DisabledText { get; set; }

	public DisabledPanelColorEnum DisabledPanelColor { get; set; }

	public bool IsStartButtonEnabled { get; set; }

	public bool Upgrade { get; set; }

	public bool Build { get; set; }

	public bool Show { get; set; }

	public bool IsDisabled { get { return !string.IsNullOrEmpty(DisabledText); } }
}
