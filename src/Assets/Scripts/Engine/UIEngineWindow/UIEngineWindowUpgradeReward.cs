using UnityEngine;

// The reward for upgrading an engine to its last level: what it gives, and the button that takes it once earned.
public class UIEngineWindowUpgradeReward : UIDataWidget<TransportEngine>
{
	[SerializeField] private UIBaseButton m_MainButton;
	[SerializeField] private UIGridPlus m_RewardList;
	[SerializeField] private GameObject m_ReadyAnimation;

	public UIBaseButton MainButton { get { return m_MainButton; } }

	protected override void OnInitialize()
	{
		base.OnInitialize();
		if (m_MainButton != null)
		{
			m_MainButton.OnButtonClick += OnMainButtonClick;
		}
	}

	protected override void OnDataChanged()
	{
		base.OnDataChanged();
		bool exists = Data != null && Data.IsMaxUpgradeRewardExists() && !Data.IsMaxUpgradeRewardReceived();
		gameObject.SetActive(exists);
		if (exists && m_RewardList != null)
		{
			UIResourceList.Fill(m_RewardList.gameObject, Data.GetMaxUpgradeRewardPay(), false);
			m_RewardList.repositionNow = true;
		}
		RefreshAnimation();
	}

	// The button waves once the reward can be taken.
	public void RefreshAnimation()
	{
		bool ready = Data != null && TransportManager.Instance.ModificationController.CheckClaimMaxUpgradeReward(Data);
		if (m_ReadyAnimation != null)
		{
			m_ReadyAnimation.SetActive(ready);
		}
		if (m_MainButton != null)
		{
			m_MainButton.Locked = !ready;
		}
	}

	private void OnMainButtonClick(UIBaseControl sender)
	{
		OptionalOut<GameError> error = new OptionalOut<GameError>();
		if (Data != null && TransportManager.Instance.ModificationController.ClaimMaxUpgradeReward(Data, error) == null)
		{
			GameErrorHandler.Handle(error.Value, null);
			return;
		}
		OnDataChanged();
	}
}
