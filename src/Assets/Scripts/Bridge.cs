using System;
using System.Collections.Generic;
using System.Linq;
using Drameren;
using LorvoRiaUtils.Enumerations;
using UnityEngine;

/// <summary>
/// Мост или тоннель на карте: пока не построен, дороги через него не строятся.
/// </summary>
public class Bridge : MonoBehaviour, IRapidObject, IStorable, ITestScriptEntity
{
	public Transform m_ShieldPosition;

	private GlobalMapZone m_MapZone;

	public event Action OnCloseRapidWindow;
	public event Action<float> OnUpdateTime;

	public BridgeProfile Profile { get; private set; }

	public int Id
	{
		get { return Profile.m_Id; }
	}

	public int ItemId
	{
		get { return Profile.m_ItemId; }
	}

	public int ID
	{
		get { return ItemId; }
	}

	public BridgeItem ItemData { get; private set; }

	public bool IsTunnel
	{
		get { return ItemData != null && ItemData.m_IsTunnel; }
	}

	public bool IsAvailable
	{
		get { return m_MapZone == null || m_MapZone.Opened; }
	}

	public float RemainingTime { get; private set; }

	public BridgeState State { get; private set; }

	public void Initialize(BridgeProfile profile)
	{
		Profile = profile;
		ItemData = PrefabData<ItemManager>.Instance.GetItem(profile.m_ItemId) as BridgeItem;
		name = string.Format("Bridge ({0})", profile.m_Id);
		if (Application.isPlaying && GlobalMapZoneManager.Instance != null)
		{
			m_MapZone = GlobalMapZoneManager.Instance.Zones.FirstOrDefault(z => z.Item != null && z.Item.m_bridgeItemIds.Contains(profile.m_ItemId));
		}
	}

	public bool CheckStartBuilding(Action continueAction)
	{
		if (State != BridgeState.WaitingForBuilding || !IsAvailable)
		{
			UiUtility.ShowServiceMessageLocalized("invalid_state");
			return false;
		}
		return Tools.CheckWithdraw(ItemData.GetPrice(), "shop_purpose_build", ItemData.m_itemNameKey, continueAction);
	}

	public void StartBuilding()
	{
		Pay price = ItemData.GetPrice();
		if (State != BridgeState.WaitingForBuilding || !Tools.CanWithdraw(price))
		{
			return;
		}
		int purchasedBefore = PlayerProfileManager.Instance.PurchasedMoneyReal;
		Tools.Withdraw(price, GameTransactionContextType.mapBuilding, ItemData.m_itemId);
		StatisticsManager.Instance.ReportBridgeBuildStart(ItemData.m_itemId, price, Mathf.Abs(PlayerProfileManager.Instance.PurchasedMoneyReal - purchasedBefore));
		RemainingTime = ItemData.m_deliveryTime;
		State = BridgeState.Building;
		Tick(0f);
	}

	public void Tick(float deltaTime)
	{
		if (State == BridgeState.Building)
		{
			RemainingTime = Mathf.Max(0f, RemainingTime - deltaTime);
			if (OnUpdateTime != null)
			{
				OnUpdateTime(RemainingTime);
			}
			if (RemainingTime <= 0f)
			{
				State = BridgeState.Working;
				if (OnCloseRapidWindow != null)
				{
					OnCloseRapidWindow();
				}
			}
		}
	}

	public void ShowGuideBuildBridge()
	{
		BaseGuide guide = GetComponent<BaseGuide>();
		if (guide != null && State == BridgeState.WaitingForBuilding)
		{
			guide.ShowGuide();
		}
	}

	private void OnClick()
	{
		if (!IsAvailable || RouteManager.Instance.SelectionModeActive)
		{
			return;
		}
		if (State == BridgeState.WaitingForBuilding)
		{
			WindowsManager.Instance.OpenWindow("UIBridgeBuildWindow", this);
		}
		else if (State == BridgeState.Building)
		{
			WindowsManager.Instance.OpenWindow("UIRapidWindow", this);
		}
	}

	public bool CallEvent(ComponentId componentIdentifier, UIEventId eventIdentifier, int itemId = 0)
	{
		if (componentIdentifier == ComponentId.Own)
		{
			gameObject.SendMessage(eventIdentifier.GetStringValue());
			return true;
		}
		return false;
	}

	#region IRapidObject

	public float Timer
	{
		get { return RemainingTime; }
	}

	public Pay RapidPrice
	{
		get { return State == BridgeState.Building ? Tools.EvaluateRapidPrice(ItemData.GetFastDeliveryPrice(), RemainingTime, ItemData.m_deliveryTime, ItemData.m_AccelerateAlwaysByMoney) : Pay.Empty; }
	}

	public bool Rapid()
	{
		Pay price = RapidPrice;
		if (State != BridgeState.Building || !Tools.CheckWithdraw(price, "shop_purpose_rapid_build", ItemData.m_itemNameKey, () => Rapid()))
		{
			return false;
		}
		int purchasedBefore = PlayerProfileManager.Instance.PurchasedMoneyReal;
		Tools.Withdraw(price, GameTransactionContextType.mapBuilding, ItemData.m_itemId);
		StatisticsManager.Instance.ReportBridgeBuildAccelerate(ItemData.m_itemId, price, Mathf.Abs(PlayerProfileManager.Instance.PurchasedMoneyReal - purchasedBefore));
		RemainingTime = 0f;
		Tick(0f);
		return true;
	}

	public string TitleLabel
	{
		get { return LocMan.GetStr("fast_building_window_caption"); }
	}

	public string TimerLabel
	{
		get { return LocMan.GetStr("fast_complete_mine_building_time_label"); }
	}

	public string PriceLabel
	{
		get { return LocMan.GetStr("fast_building_price_label"); }
	}

	#endregion

	#region IStorable

	public void Store(Dictionary<string, object> gameData)
	{
		gameData["id"] = Id;
		gameData["state"] = (int)State;
		gameData["remaining_time"] = RemainingTime;
	}

	public bool Restore(Dictionary<string, object> gameData)
	{
		State = (BridgeState)gameData.GetInt("state", (int)BridgeState.WaitingForBuilding);
		RemainingTime = gameData.GetFloat("remaining_time", 0f);
		return true;
	}

	#endregion
}
