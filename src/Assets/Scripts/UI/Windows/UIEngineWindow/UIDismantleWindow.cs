using UnityEngine;

// What dismantling a transport gave: its name and the reward.
public class UIDismantleWindow : UIBaseWindow
{
	public class ContextData
	{
		public DismantleResult m_DismantleResult;
	}

	[SerializeField] private UIBaseButton m_CloseButton;
	[SerializeField] private UILabel m_ItemNameLabel;
	[SerializeField] private UIGridPlus m_RewardList;

	protected override void OnOpened(object context)
	{
		ContextData data = context as ContextData;
		if (m_CloseButton != null)
		{
			m_CloseButton.OnButtonClick += OnCloseButtonClick;
		}
		if (data == null || data.m_DismantleResult == null)
		{
			return;
		}
		if (m_ItemNameLabel != null && data.m_DismantleResult.Item != null)
		{
			m_ItemNameLabel.text = LocMan.GetStr(data.m_DismantleResult.Item.m_itemNameKey);
		}
		if (m_RewardList != null)
		{
			UIResourceList.Fill(m_RewardList.gameObject, data.m_DismantleResult.Reward, false);
			m_RewardList.repositionNow = true;
		}
	}

	protected override void OnClosed()
	{
		if (m_CloseButton != null)
		{
			m_CloseButton.OnButtonClick -= OnCloseButtonClick;
		}
	}

	private void OnCloseButtonClick(UIBaseControl sender)
	{
		Close();
	}
}
