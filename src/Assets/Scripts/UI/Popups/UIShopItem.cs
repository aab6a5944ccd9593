/*
 * Drives one shop slot: it shows an item's name, image, price, lock state, owned count, rating,
 * warning or cooldown timer, and turns clicks on its buy and info buttons into a purchase, an
 * assembly or an info window. Setup fills every visual from a BaseItem, or hides nearly everything
 * when given null. Start wires the button events, and inventory add and remove events so the owned
 * count stays current. Buying runs through ConfirmAndPurchase, which honours a purchase cooldown
 * and an optional confirmation window, and then Purchase, which retries after a recovered error
 * and raises OnItemBuy. Update shows the remaining cooldown every frame until it reaches zero.
 */
using System;
using Drameren;
using System.Linq;
using SystemProxy;
using UnityEngine;

public class UIShopItem : MonoBehaviour {
	#region Variables/Fields
	/// <summary>
	/// Raised after a successful purchase or assembly, and every call in this class passes null as
	/// the price. OnDisable drops all subscribers, so owners must subscribe again after the slot is
	/// re-enabled.
	/// </summary>
	public event Action<UIShopItem, ItemPrice> OnItemBuy;
	public UIBaseButton BuyButton {get { return m_buyButton; }}
	public BaseItem ItemData {get; private set;}
	/// <summary>
	/// Inverted view of m_TopCableFix: true means that object is inactive, and setting true
	/// deactivates it.
	/// </summary>
	public bool DisableTopCableFix {
		get { return !m_TopCableFix.activeSelf; }
		set { m_TopCableFix.gameObject.SetActive(!value); }
	}
	public bool AutoUse {get; set;}
	public bool UsePurchaseAlert {get; set;}
	/// <summary>
	/// Set by Setup to true for transport, wagon and crate items, except crates whose first reward
	/// is a resource. It also decides whether tooltips are shown.
	/// </summary>
	public bool ActiveInfoButton { get; private set; }

    #region Serialize fields
    [SerializeField]
	private UIBaseButton m_infoButton;
	[SerializeField] 
	private UIBaseButton m_buyButton;
	[SerializeField]
	private UILabel m_itemNameLabel;
	[SerializeField]
	private UIBaseImagePlus m_itemImageTransport;
	[SerializeField]
	private UIBaseImagePlus m_itemImageGoods;
	[SerializeField]
	private UIPricePanel m_PricePanel;
	[SerializeField]
	private GameObject m_BaseSprite;
	[SerializeField]
	private GameObject m_disablePanel;
	[SerializeField]
	private UILabel m_disableText;
	[SerializeField] 
	private Transform m_HighlightPointerAnchor;
	[SerializeField] 
	private GameObject m_HighlightObject;
	[SerializeField]
	private UILabel m_ExistingAmountLabel;
	[SerializeField] 
	private UIRating m_RatingObject;
	[SerializeField]
	private GameObject m_TopCableFix;
	[SerializeField]
	private GameObject m_WarningMessageObject;
	[SerializeField]
	private UILabel m_WarningMessageLabel;
	[SerializeField] public GameObject m_DefaultBackground;
	[SerializeField] public GameObject m_GoldBackground;
	[SerializeField] private GameObject m_CooldownTimerObject;
	[SerializeField] private UITimer m_CooldownTimer;
	#endregion

	/// <summary>
	/// Set by UpdateCooldownStatus while the item has cooldown time left. While it is non-null,
	/// Update refreshes the timer every frame.
	/// </summary>
	private LimitedPurchasesManager.CooldownData m_CooldownData;
	
	#endregion
	#region Initializing/Uninitializing
	/// <summary>
	/// The inventory subscriptions keep the owned-count label current. OnDestroy removes every
	/// handler added here.
	/// </summary>
	public void Start() {
		BuyButton.OnButtonClick += OnBuyButtonClicked;
		m_infoButton.OnButtonClick += OnInfoButtonClicked;
		
		BuyButton.OnTooltipShow += OnTooltip;
		m_infoButton.OnTooltipShow += OnTooltip;

		InventoryManager.Instance.OnItemAdd += OnAmountChange;
		InventoryManager.Instance.OnItemRemove += OnAmountChange;
	}
	#endregion
	#region Events handling
	/// <summary>
	/// Shared by both buttons. Showing needs an item and ActiveInfoButton, but hiding always runs,
	/// so a tooltip cannot be left open.
	/// </summary>
	private void OnTooltip(UIBaseControl arg1, bool show) {
		if (show) {
			if (ItemData == null) return;
			if (!ActiveInfoButton) return;
			if (GUIManager.Instance.TooltipCamera != null) {
				GUIManager.Instance.TooltipCamera.ShowTooltipWithText(LocMan.GetStr(ItemData.m_itemDescriptionKey));
			}
		} else {
			if (GUIManager.Instance.TooltipCamera != null) {
				GUIManager.Instance.TooltipCamera.HideTooltipWithText();
			}
		}
	}

	/// <summary>
	/// Both arguments are ignored, and any inventory change triggers a full recount.
	/// </summary>
	private void OnAmountChange (InventorySlot arg1, int arg2) {
		RefreshExistingAmount();
	}
	#endregion
	#region Public API
	/// <summary>
	/// Pass null to blank the slot. A non-empty warningMessage is shown in place of the cooldown
	/// check, so UpdateCooldownStatus is not called in that case.
	/// </summary>
	public void Setup (BaseItem data, string warningMessage = null, bool usePurchaseAlert = false) {
		ItemData = data;
		UsePurchaseAlert = usePurchaseAlert;
		// Cleared first so that Update stops ticking a timer left over from an item shown earlier
		// in this slot.
		m_CooldownData = null;

		if (ItemData != null) {
			UIBaseImagePlus imagePlus = null;
			// Transport and wagon items use the transport image and every other type uses the
			// goods image. The image that is not used is hidden.
			if (ItemData.Type == BaseItem.ItemType.Transport || ItemData.Type == BaseItem.ItemType.Wagon) {
				imagePlus = m_itemImageTransport;
				m_itemImageGoods.gameObject.SetActive(false);
			} else {
				imagePlus = m_itemImageGoods;
				m_itemImageTransport.gameObject.SetActive(false);
			}

			ActiveInfoButton = ItemData.Type == BaseItem.ItemType.Transport
			                   || ItemData.Type == BaseItem.ItemType.Wagon
			                   || ItemData.Type == BaseItem.ItemType.Crate;

			// A crate whose first reward item is a Resource gets no info button. The cast assumes
			// that the Crate type always comes with a CrateItem instance.
			if (ItemData.Type == BaseItem.ItemType.Crate) {
				CrateItem crateItem = ItemData as CrateItem;

				if (crateItem.m_rewardItems != null && crateItem.m_rewardItems.Count > 0) {
					BaseItem originalItem = PrefabData<ItemManager>.Instance.GetItem(crateItem.m_rewardItems[0].m_ItemId);

					if (originalItem.Type == BaseItem.ItemType.Resource) {
						ActiveInfoButton = false;
					}
				}
			}

			m_infoButton.gameObject.SetActive(ActiveInfoButton);

			BuyButton.gameObject.SetActive(true);
			m_itemNameLabel.gameObject.SetActive(true);
			imagePlus.gameObject.SetActive(true);
			m_BaseSprite.SetActive(true);

			m_itemNameLabel.text = LocMan.GetStr(ItemData.m_itemNameKey);
			imagePlus.TextureId = ItemData.m_itemId;

			m_PricePanel.gameObject.SetActive(true);

			// An assemblable DeviceItem shows its assemble cost with the "craft_btn" caption. Any
			// other item with an empty price gets the free-chest caption instead of "buy_button".
			Pay price;
			string buttonKey;
			if (ItemData is DeviceItem) {
				DeviceItem deviceItem = ItemData as DeviceItem;

				if (deviceItem.IsAssemblable()) {
					price = deviceItem.GetAssemblePay();
					buttonKey = "craft_btn";
				} else {
					price = ItemData.GetPrice();
					buttonKey = "buy_button";
				}
			} else {
				price = ItemData.GetPrice();

				if (price.IsEmpty()) {
					buttonKey = "daily_chest_for_free_btn";
				} else {
					buttonKey = "buy_button";
				}
			}

			m_PricePanel.Display(price, true);
			BuyButton.Caption = LocMan.GetStr(buttonKey);

			// CheckUnlock reports the reason for a lock through gameError. A locked item shows the
			// disable panel with that message, or empty text when there is none, and a grey buy
			// button.
			OptionalOut<GameError> gameError = new OptionalOut<GameError>();
			if(ItemData.CheckUnlock(gameError))
			{
				m_disablePanel.gameObject.SetActive(false);
				SetBuyButtonEnabledBackground();
			}
			else
			{
				m_disablePanel.gameObject.SetActive(true);
				
				SetBuyButtonDisabledBackground();

				if(gameError.Value != null)
				{
					m_disableText.text = gameError.Value.GetMessage();
				}
				else
				{
					m_disableText.text 	= string.Empty;
				}
			}

			RefreshExistingAmount();

			// The rating widget is shown only for transport items. Its maximum is the number of
			// modification ids, and its current value is reset to 0.
			if (m_RatingObject != null) {
				if (ItemData.Type == BaseItem.ItemType.Transport) {
					m_RatingObject.gameObject.SetActive(true);

					if (ItemData is TransportItem) {
						TransportItem transportItem = ItemData as TransportItem;
						m_RatingObject.SetMaxRating(transportItem.m_ModificationItemIds.Length);
					}

					m_RatingObject.SetRating(0);
				} else {
					m_RatingObject.gameObject.SetActive(false);
				}
			}

			if (String.IsNullOrEmpty(warningMessage)) {
				if (m_WarningMessageObject != null) {
					m_WarningMessageObject.SetActive(false);
				}
				UpdateCooldownStatus();
			} else {
				if (m_WarningMessageObject != null) {
					m_WarningMessageObject.SetActive(true);
				}
				if (m_WarningMessageLabel != null) {
					m_WarningMessageLabel.text = warningMessage;
				}
			}
			
			// The backgrounds follow m_InventoryBack. The rating sprite changes only for the Gold
			// and Default values and otherwise keeps its previous look.
			if (m_DefaultBackground) {
				m_DefaultBackground.SetActive(ItemData.m_InventoryBack == ItemInventoryBack.Default);
			}
			if (m_GoldBackground) {
				m_GoldBackground.SetActive(ItemData.m_InventoryBack == ItemInventoryBack.Gold);
			}
			if (m_RatingObject) {
				if (ItemData.m_InventoryBack == ItemInventoryBack.Gold) {
					m_RatingObject.SetGoldSprite();
				} else if (ItemData.m_InventoryBack == ItemInventoryBack.Default) {
					m_RatingObject.SetDefaultSprite();
				}
			}
		} else {
			// The empty state hides every element except the default background, which stays
			// visible.
			DisableCooldownElements();
			m_infoButton.gameObject.SetActive(false);
			BuyButton.gameObject.SetActive(false);
			m_itemNameLabel.gameObject.SetActive(false);
			m_itemImageGoods.gameObject.SetActive(false);
			m_itemImageTransport.gameObject.SetActive(false);
			m_BaseSprite.SetActive(false);
			m_PricePanel.gameObject.SetActive(false);
			m_disablePanel.gameObject.SetActive(false);
			
			if(m_ExistingAmountLabel!= null)
			{
				m_ExistingAmountLabel.gameObject.SetActive(false);
			}
			
			if (m_RatingObject != null) {
				m_RatingObject.gameObject.SetActive(false);
			}
			
			if (m_WarningMessageObject != null) {
				m_WarningMessageObject.SetActive(false);
			}
			
			if (m_DefaultBackground) {
				m_DefaultBackground.SetActive(true);
			}
			if (m_GoldBackground) {
				m_GoldBackground.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Greys the first UISpritePlus found under the buy button. It is used both for locked items
	/// and for an active cooldown.
	/// </summary>
	private void SetBuyButtonDisabledBackground() {
		if (BuyButton != null) {
			var sprite = BuyButton.GetComponentInChildren<UISpritePlus>();
			if (sprite != null) {
				sprite.SpriteName = "grey_button";
			}
		}
	}

	/// <summary>
	/// The sprite depends on the real-money part of the price. For example, m_RealMoney 5 gives
	/// "gold_button" and 0 gives "blue_button". Nothing changes when there is no item.
	/// </summary>
	private void SetBuyButtonEnabledBackground() {
		if (BuyButton != null) {
			var sprite = BuyButton.GetComponentInChildren<UISpritePlus>();
			if (sprite != null && ItemData != null) {
				sprite.SpriteName = ItemData.GetPrice().m_RealMoney > 0 ? "gold_button" : "blue_button";
			}
		}
	}

	/// <summary>
	/// The background is restored only when the timer object exists.
	/// </summary>
	private void DisableCooldownElements() {
		if (m_CooldownTimerObject != null) {
			m_CooldownTimerObject.SetActive(false);
			SetBuyButtonEnabledBackground();
		}
	}

	private void EnableCooldownElements() {
		if (m_CooldownTimerObject != null) {
			m_CooldownTimerObject.SetActive(true);
			SetBuyButtonDisabledBackground();
		}
	}

	/// <summary>
	/// A positive cooldownInSeconds stores the data and greys the button. Null data or a cooldown
	/// of zero hides the timer.
	/// </summary>
	private void UpdateCooldownStatus() {
		var cooldownData = LimitedPurchasesManager.Instance.GetRawCooldownDataForItem(ItemData);
		if (cooldownData != null && cooldownData.cooldownInSeconds > 0) {
			m_CooldownData = cooldownData;
			EnableCooldownElements();
		} else {
			DisableCooldownElements();
		}
	}

	/// <summary>
	/// Once cooldownInSeconds is no longer positive, the data is cleared and the background is
	/// restored. This ends the per-frame work until the next cooldown.
	/// </summary>
	private void Update() {
		if (m_CooldownData != null) {
			if (m_CooldownData.cooldownInSeconds > 0) {
				m_CooldownTimer.UpdateTime(m_CooldownData.cooldownInSeconds);
			} else {
				m_CooldownData = null;
				DisableCooldownElements();
			}
		}
	}
	#endregion
	#region Cleanup
	/// <summary>
	/// InventoryManager may already be gone during teardown. The null check guards only the
	/// inventory unsubscriptions, which run last.
	/// </summary>
	private void OnDestroy() {
		BuyButton.OnButtonClick -= OnBuyButtonClicked;
		m_infoButton.OnButtonClick -= OnInfoButtonClicked;
		
		BuyButton.OnTooltipShow -= OnTooltip;
		m_infoButton.OnTooltipShow -= OnTooltip;

		m_CooldownData = null;
		
		if(InventoryManager.Instance == null)
			return; 
		
		InventoryManager.Instance.OnItemAdd -= OnAmountChange;
        InventoryManager.Instance.OnItemRemove -= OnAmountChange;
	}

	/// <summary>
	/// Removes every subscriber, not just one owner's handler.
	/// </summary>
	private void OnDisable() {
		OnItemBuy = null;
	}
	#endregion
	#region Private methods
	/// <summary>
	/// Counts by type. Engines or wagons with a matching item id are counted, so two matching
	/// engines give 2. A crate shows the count of its first reward only when that slot holds a
	/// ResourceItem and otherwise hides the label. Any other type reads its own inventory slot.
	/// </summary>
	private void RefreshExistingAmount() {
		if (ItemData == null)
			return;
		
		int amount = 0;
		bool visibleAmount = true;
		if (ItemData.Type == BaseItem.ItemType.Transport) {
			TransportEngine[] engines = TransportManager.Instance.Engines
				.Where(e => e.ItemData.m_itemId == ItemData.m_itemId)
				.ToArray();

			amount = engines.Length;
		} else if (ItemData.Type == BaseItem.ItemType.Wagon) {
			TransportWagon[] wagons = TransportManager.Instance.Wagons
				.Where(w => w.ItemData.m_itemId == ItemData.m_itemId)
				.ToArray();

			amount = wagons.Length;
		} else if (ItemData.Type == BaseItem.ItemType.Crate) {
			CrateItem crateItem = ItemData as CrateItem;
			if (crateItem.m_rewardItems != null && crateItem.m_rewardItems.Count > 0) {
				InventorySlot slot = InventoryManager.Instance.GetSlot(crateItem.m_rewardItems[0].m_ItemId);

				if (slot.Item is ResourceItem) {
					amount = slot.Amount;
				} else {
					visibleAmount = false;
				}
			} else {
				visibleAmount = false;
			}
		} else {
			InventorySlot slot = InventoryManager.Instance.GetSlot(ItemData.m_itemId);
			amount = slot.Amount;
		}

		if(m_ExistingAmountLabel!= null)
		{
			if (visibleAmount) {
				m_ExistingAmountLabel.gameObject.SetActive(true);
				m_ExistingAmountLabel.text = LocMan.GetStrFormat("existing_item_amount_label", amount);
			} else {
				m_ExistingAmountLabel.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// A crate with m_ShowPurchasePreviewWindow opens the preview window. Every other item opens
	/// the generic information window.
	/// </summary>
	private void OnInfoButtonClicked (UIBaseControl data) {
		CrateItem crateItem = ItemData as CrateItem;
		if (crateItem != null && crateItem.m_ShowPurchasePreviewWindow) {
			ShowCratePurchasePreviewWindow(crateItem);
		} else {
			UiUtility.ShowObjectInformationWindow(ItemData);
		}
	}

	/// <summary>
	/// Assemblable transports and wagons are assembled, and crates with the preview flag open the
	/// preview window. Everything else goes through the cooldown and confirmation path.
	/// </summary>
	private void OnBuyButtonClicked (UIBaseControl data) {
		if (ItemData != null) {
			if (ItemData is TransportItem) {
				TransportItem item = ItemData as TransportItem;
				if (item.IsAssemblable()) {
					AssembleEngine(item);
				} else {
					ConfirmAndPurchase(ItemData);
				}
			} else if (ItemData is WagonItem) {
				WagonItem item = ItemData as WagonItem;
				if (item.IsAssemblable()) {
					AssembleWagon(ItemData as WagonItem);
				} else {
					ConfirmAndPurchase(ItemData);
				}
			} else if (ItemData is CrateItem) {
				CrateItem crateItem = ItemData as CrateItem;
				if (crateItem.m_ShowPurchasePreviewWindow) {
					ShowCratePurchasePreviewWindow(crateItem);
				} else {
					ConfirmAndPurchase(ItemData);
				}
			} else {
				ConfirmAndPurchase(ItemData);
			}
		}
	}

	/// <summary>
	/// Assembles one engine. When this fails, the error handler runs, and a Recovered result calls
	/// this method again, so each recovery leads to another attempt.
	/// </summary>
	private void AssembleEngine(TransportItem item) {
		OptionalOut<GameError> error = new OptionalOut<GameError>();
		
		AssembleResult assembleResult = TransportManager.Instance.CraftController.AssembleEngine(item, 1, error);
		
		if (assembleResult != null) {
			RefreshExistingAmount();
			
			SoundManager.Instance.PlaySound("sfx_022");

			if (OnItemBuy != null) {
				OnItemBuy(this, null);
			}
		} else {
			GameErrorHandler.Handle(error.Value, delegate(GameErrorHandleResult result) {
				if (result == GameErrorHandleResult.Recovered) {
					AssembleEngine(item);
				}
			});
		}
	}

	/// <summary>
	/// Works like AssembleEngine, but for a single wagon.
	/// </summary>
	private void AssembleWagon(WagonItem item) {
		OptionalOut<GameError> error = new OptionalOut<GameError>();
		
		AssembleResult assembleResult = TransportManager.Instance.CraftController.AssembleWagon(item, 1, error);
		
		if (assembleResult != null) {
			RefreshExistingAmount();
			
			SoundManager.Instance.PlaySound("sfx_022");

			if (OnItemBuy != null) {
				OnItemBuy(this, null);
			}
		} else {
			GameErrorHandler.Handle(error.Value, delegate(GameErrorHandleResult result) {
				if (result == GameErrorHandleResult.Recovered) {
					AssembleWagon(item);
				}
			});
		}
	}

	private void ShowCratePurchasePreviewWindow(CrateItem crateItem) {
		WindowsManager.Instance.OpenWindow("UIBuyGoldTrainWindow", crateItem, true, false);
	}

	/// <summary>
	/// Returns silently while a purchase cooldown is running. A confirmation window appears only
	/// when UsePurchaseAlert is set, confirmation is not locked and is enabled globally, and
	/// m_priceReal is above 0.
	/// </summary>
	private void ConfirmAndPurchase(BaseItem item) {
		if (LimitedPurchasesManager.Instance.GetCurrentPurchasingCooldownInSeconds(item) > 0) {
			return;
		}

		if (UsePurchaseAlert && 
			!GUIManager.Instance.PurchaseConfirmLocked &&
		    GUIManager.Instance.PurchaseConfirmEnabled && 
		    item.m_priceReal > 0) {
			UiUtility.ShowPurchaseConfirmWindow(delegate {
				Purchase(item);
			});
		} else {
			Purchase(item);
		}
	}

	/// <summary>
	/// On success the count and the cooldown are refreshed, because the item may now enter a
	/// cooldown, then a sound plays and OnItemBuy is raised. On failure, a Recovered result from
	/// the error handler retries the purchase.
	/// </summary>
	private void Purchase(BaseItem item) {
		OptionalOut<GameError> error = new OptionalOut<GameError>();
		
		if (Tools.PurchaseItem(item, GameTransactionContextType.shop, "shop", error)) {
			RefreshExistingAmount();
			UpdateCooldownStatus();
			
			SoundManager.Instance.PlaySound("sfx_022");

			if (OnItemBuy != null) {
				OnItemBuy(this, null);
			}
		} else {
			GameErrorHandler.Handle(error.Value, delegate(GameErrorHandleResult result) {
				if (result == GameErrorHandleResult.Recovered) {
					Purchase(item);
				}
			});
		}
	}

    #endregion

    public Transform HighlightPointerAnchor { get { return m_HighlightPointerAnchor; } }
	public Transform m_FlyShieldPosition;
	/// <summary>
	/// Reads and sets the active state of the highlight object directly.
	/// </summary>
	public bool Highlighted 
	{
		get { return m_HighlightObject.activeSelf; } 
		set { m_HighlightObject.SetActive (value); }
	}
}
