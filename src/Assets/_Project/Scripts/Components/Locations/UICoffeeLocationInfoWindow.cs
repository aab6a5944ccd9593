using Drameren;
using UnityEngine;

// The coffee event's rewards: each reward of the level with the value it needs, and the player's value.
public class UICoffeeLocationInfoWindow : UIBaseWindow
{
	public class ContextData
	{
		public LocationItem m_Item;
		public LocationLevelParameters m_Parameters;
		public int m_PlayerValue;
	}

	[SerializeField]
	private UIBaseButton m_CloseButton;

	[SerializeField]
	private UILabel m_CaptionLabel;

	[SerializeField]
	private UILabel m_PlayerValueLabel;

	[SerializeField]
	private UIGrid m_RewardsGrid;

	private GameObject m_LastReward;

	protected override void OnOpened(object context)
	{
		ContextData data = context as ContextData;
		if (m_CloseButton != null)
		{
			m_CloseButton.OnButtonClick += OnCloseButtonClick;
		}
		if (data == null)
		{
			return;
		}
		if (m_CaptionLabel != null && data.m_Item != null)
		{
			m_CaptionLabel.text = LocMan.GetStr(data.m_Item.m_itemNameKey);
		}
		if (m_PlayerValueLabel != null)
		{
			m_PlayerValueLabel.text = data.m_PlayerValue.ToString();
		}
		if (m_RewardsGrid == null)
		{
			return;
		}
		Tools.DestroyAllChildren(m_RewardsGrid.transform);
		foreach (LocationLevelReward reward in data.m_Parameters.m_Rewards)
		{
			m_LastReward = new GameObject("Reward_" + reward.m_MinPlayerValue);
			m_LastReward.transform.parent = m_RewardsGrid.transform;
			AddResource(UIResourceItem.SILVER, reward.m_SilverReward);
			AddResource(UIResourceItem.GOLD, reward.m_GoldReward);
			AddResource(UIResourceItem.EXPERIENCE, reward.m_ExpReward);
			foreach (ItemPrice item in reward.m_Items)
			{
				AddResource(item.m_ItemId, item.m_Amount);
			}
		}
		m_RewardsGrid.repositionNow = true;
	}

	private void AddResource(int id, int amount)
	{
		if (amount > 0)
		{
			Tools.CreateResourceItem(m_LastReward).Init(id, amount, true);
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

	public override GameObject LocateWidget(string tag)
	{
		return tag == "LAST_REWARD" && m_LastReward != null ? m_LastReward : base.LocateWidget(tag);
	}
}
