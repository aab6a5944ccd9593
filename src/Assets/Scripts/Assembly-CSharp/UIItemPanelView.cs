using System;
using UnityEngine;

// The view of an item panel in the transport and depot lists: name, image, labels, badges and buttons.
public class UIItemPanelView : MonoBehaviour, IDefaultButtonContainer
{
	public enum BackgroundType
	{
		Default,
		Gold
	}

	public event Action<UIItemPanelView> OnMainButtonClick;
	public event Action<UIItemPanelView> OnInfoButtonClick;
	public event Action<UIItemPanelView> OnSpecialButtonClick;
	public event Action<UIItemPanelView> OnPanelButtonClick;
	public event Action<UIItemPanelView, bool> OnTooltip;

	public UILabel m_ItemNameLabel;
	public UILabel m_InfoLabel;
	public UILabel m_ExistingAmountLabel;
	public UILabel m_WarningMessageLabel;
	public UILabel m_RepairTextLabel;
	public UILabel m_RepairTimerLabel;
	public UIBaseImagePlus m_itemImageGoods;
	public UIBaseImagePlus m_itemImageTransport;
	public UIPanelButton m_MainButton;
	public UIBaseButton m_InfoButton;
	public UIBaseButton m_SpecialButton;
	public UIBaseButton m_PanelButton;
	public UIInventoryItemContractInfo m_ContractInfo;
	public UIRating m_RatingObject;
	public UISpriteSlider m_DurabilityBar;
	public GameObject m_MainContent;
	public GameObject m_DefaultBackground;
	public GameObject m_GoldBackground;
	public GameObject m_IconBackground;
	public GameObject m_InfoPanel;
	public GameObject m_RepairPanel;
	public GameObject m_RentLabel;
	public GameObject m_TopCableFix;
	public GameObject m_HighlightObject;
	public GameObject m_ExploitableBadgeObject;
	public GameObject m_ExploitableMessageObject;
	public GameObject m_WaningMessageObject;
	public Transform m_HighlightPostion;
	public Transform m_FlyShieldPosition;

	private Vector3 m_MainContentPosition;

	public UIBaseButton DefaultButton { get { return m_MainButton; } }

	public UISpriteSlider DurabilityBar { get { return m_DurabilityBar; } }

	private void Awake()
	{
		if (m_MainContent != null)
		{
			m_MainContentPosition = m_MainContent.transform.localPosition;
		}
		Subscribe(m_MainButton, () => OnMainButtonClick);
		Subscribe(m_InfoButton, () => OnInfoButtonClick);
		Subscribe(m_SpecialButton, () => OnSpecialButtonClick);
		Subscribe(m_PanelButton, () => OnPanelButtonClick);
		if (m_InfoButton != null)
		{
			m_InfoButton.OnTooltipShow += (sender, show) => { if (OnTooltip != null) OnTooltip(this, show); };
		}
	}

	private void Subscribe(UIBaseButton button, Func<Action<UIItemPanelView>> handler)
	{
		if (button != null)
		{
			button.OnButtonClick += sender => { Action<UIItemPanelView> h = handler(); if (h != null) h(this); };
		}
	}

	public void SetBackground(BackgroundType backgroundType)
	{
		if (m_DefaultBackground != null)
		{
			m_DefaultBackground.SetActive(backgroundType == BackgroundType.Default);
		}
		if (m_GoldBackground != null)
		{
			m_GoldBackground.SetActive(backgroundType == BackgroundType.Gold);
		}
	}

	public void SetMainContentOffset(Vector3 offset)
	{
		if (m_MainContent != null)
		{
			m_MainContent.transform.localPosition = m_MainContentPosition + offset;
		}
	}

	// Clears the panel: no item, no texts, only the background and the name plate left (the special button stays as the panel's prefab has it).
	public void SetEmpty()
	{
		foreach (UILabel label in new[] { m_ItemNameLabel, m_InfoLabel, m_ExistingAmountLabel, m_WarningMessageLabel, m_RepairTextLabel, m_RepairTimerLabel })
		{
			if (label != null)
			{
				label.text = string.Empty;
			}
		}
		foreach (GameObject go in new[] { m_GoldBackground, m_InfoPanel, m_RepairPanel, m_RentLabel, m_HighlightObject, m_ExploitableBadgeObject, m_ExploitableMessageObject, m_WaningMessageObject })
		{
			if (go != null)
			{
				go.SetActive(false);
			}
		}
		foreach (Component c in new Component[] { m_itemImageGoods, m_itemImageTransport, m_ContractInfo, m_RatingObject, m_DurabilityBar })
		{
			if (c != null)
			{
				c.gameObject.SetActive(false);
			}
		}
		if (m_DefaultBackground != null)
		{
			m_DefaultBackground.SetActive(true);
		}
		SetMainContentOffset(Vector3.zero);
	}
}
