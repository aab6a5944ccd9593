/*
 * Shows the speed-up offer for any IRapidObject given as context: caption, price and timer labels,
 * a clock item counting down the remaining time, and the rapid price. OnOpened subscribes to both
 * buttons and to the object's OnCloseRapidWindow event, and OnClosed removes them again.
 * m_CanRapid switches the build button from speed-up to close once the timer reaches zero.
 */
using System;
using System.Linq;
using LorvoRiaUtils.Enumerations;
using DG.Tweening;
using Drameren;
using UnityEngine;
using Logger = Drameren.Utils.Logger;

public class UIRapidWindow : UIBaseWindow, IDefaultButtonContainer, ITestScriptEntity
{
	public IRapidObject RapidObject { get; private set; }

	public UIBaseButton DefaultButton
	{
		get { return m_buildButton; }
	}

	/// <summary>
	/// Replaces any previous clock item under m_Time and keeps it in buildTime so Update can change
	/// its amount. The seconds are truncated, so 12.7 becomes 12.
	/// </summary>
	private void SetTime(float inTime)
	{
		Tools.DestroyAllChildren(m_Time.transform);
		buildTime = Tools.CreateResourceItem(m_Time, "ResourceItem");
		buildTime.Init(UIResourceItem.CLOCK, (int)inTime);
	}


	protected override void OnOpened(object context)
	{
		RapidObject = context as IRapidObject;
		m_closeButton.OnButtonClick += OnCloseButtonClick;
		m_buildButton.OnButtonClick += OnBuildButtonClick;
		RapidObject.OnCloseRapidWindow += ForceCloseWindow;
		m_WindowCaption.text = RapidObject.TitleLabel;
		m_priceLabel.text = RapidObject.PriceLabel;
		SetTime(RapidObject.Timer);
		m_timeLabel.text = RapidObject.TimerLabel;

		CreateResourceList();
	}

	private void Update()
	{
		m_Cooldown -= Time.deltaTime;
		// This keeps ticking after the timer expires, so the clock and price list go on refreshing
		// each second.
		if (m_Cooldown < 0)
		{
			m_Cooldown = 1f;
			float Timer = RapidObject.Timer;
			if (Timer <= 0)
			{
				m_CanRapid = false;
			}

			// Unity's bool test on buildTime is false when the item is missing or destroyed, so
			// the update is skipped then.
			if (buildTime)
			{
				buildTime.UpdateAmount((int)Timer);
			}
			CreateResourceList();
		}
	}

	private void OnPress()
	{
		CloseWindow();
	}

	protected override void OnClosed()
	{
		m_closeButton.OnButtonClick -= OnCloseButtonClick;
		m_buildButton.OnButtonClick -= OnBuildButtonClick;
		RapidObject.OnCloseRapidWindow -= ForceCloseWindow;
	}
	private void CreateResourceList()
	{
		Tools.DestroyAllChildren(m_priceList.transform);
		Pay pay = RapidObject.RapidPrice;
		if (pay.m_RealMoney == 0 && pay.m_GameMoney == 0 && (pay.m_Items == null || !pay.m_Items.Any(x => x.m_Amount > 0)))
		{
			m_PriceObject.SetActive(false);
			m_FreePriceObject.SetActive(true);
		}
		else
		{
			m_PriceObject.SetActive(true);
			m_FreePriceObject.SetActive(false);
			if (pay.m_RealMoney > 0)
			{
				UIResourceItem item = Tools.CreateResourceItem(m_priceList.gameObject, "ResourceItem");
				item.Init(UIResourceItem.GOLD, pay.m_RealMoney);
				item.EnableLack = true;
			}

			if (pay.m_GameMoney > 0)
			{
				UIResourceItem item = Tools.CreateResourceItem(m_priceList.gameObject, "ResourceItem");
				item.Init(UIResourceItem.SILVER, pay.m_GameMoney);
				item.EnableLack = true;
			}

			// Gold when real money is charged. The !m_CanRapid branch below resets it to blue.
			m_buildButton.GetComponentInChildren<UISprite>().spriteName = pay.m_RealMoney > 0 ? "gold_button" : "blue_button";
			if (pay.m_Items != null)
			{
				foreach (ItemPrice price in pay.m_Items)
				{
					if (price.m_Amount > 0)
					{
						UIResourceItem item = Tools.CreateResourceItem(m_priceList.gameObject, "ResourceItem");
						item.Init(price.m_ItemId, price.m_Amount);
						item.EnableLack = true;
					}
				}
				
			}
			// Lays the grid out immediately instead of flagging repositionNow.
			m_priceList.Reposition();
		}

		if (m_CanRapid)
		{
			m_ButtonLabel.text = LocMan.GetStr("speedup_button_simple");
		}
		else
		{
			m_buildButton.GetComponentInChildren<UISprite>().spriteName = "blue_button";
			m_ButtonLabel.text = LocMan.GetStr("button_close");
		}
	}

	private void CloseWindow()
	{
		Close();
	}

	private void OnCloseButtonClick(UIBaseControl obj)
	{
		ActionQueue.CancelActionQueue();
		CloseWindow();
	}

	private void ForceCloseWindow()
	{
		RapidObject.OnCloseRapidWindow -= ForceCloseWindow;
		CloseWindow();
	}

	private void OnBuildButtonClick(UIBaseControl obj)
	{
		if (m_CanRapid)
		{
			// A failed Rapid leaves the window open.
			if (RapidObject.Rapid())
			{
				CloseWindow();
			}
		}
		else
		{
			CloseWindow();
		}
	}

	public void ShowRapidGuide(int[] SendedIDs)
	{
		// Only the rapid object's ID is checked. If it is not in the list, the action queue is
		// cancelled and no guide appears.
		if (!SendedIDs.Contains(RapidObject.ID))
		{
			ActionQueue.CancelActionQueue();
			return;
		}

		var button = m_buildButton.GetComponent<BaseGuide>();
		if (button != null)
		{
			button.ShowGuide();
		}
	}

	/// <summary>
	/// Forwards the speed-up event to the build button through SendMessage and returns true. Any
	/// other component returns false.
	/// </summary>
	public bool CallEvent(ComponentId componentIdentifier, UIEventId eventIdentifier, int itemId)
	{
		if (componentIdentifier == ComponentId.ButtonSpeedUp)
		{
			m_buildButton.SendMessage(eventIdentifier.GetStringValue());
			return true;
		}

		return false;
	}


	[SerializeField] private UIBaseButton m_closeButton;
	[SerializeField] private UIAllignedGridPlus m_priceList;
	[SerializeField] private UILabel m_priceLabel;
	[SerializeField] private GameObject m_Time;
	[SerializeField] private UILabel m_timeLabel;
	[SerializeField] private UIWindowCaption m_WindowCaption;

	[SerializeField] private UIBaseButton m_buildButton;

	[SerializeField] private UISlicedTiledSprite m_background;
	/// <summary>
	/// Created by SetTime, not assigned in the inspector.
	/// </summary>
	private UIResourceItem buildTime;

	[SerializeField] private GameObject m_PriceObject;
	[SerializeField] private GameObject m_FreePriceObject;

	[SerializeField] private UILabel m_ButtonLabel;
	private float m_Cooldown;
	private bool m_CanRapid = true;
}
