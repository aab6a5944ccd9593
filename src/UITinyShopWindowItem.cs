/*
 * Drives one row of a small shop window that helps the player reach a requested amount of a
 * resource. Init builds a resource panel under an anchor, reads the inventory slot and finds owned
 * crates that can yield the resource. It also subscribes to slot changes, so RefreshPanel
 * recomputes the shortfall and picks the button mode: open a crate, search via a guide, or buy the
 * shortfall with real money. Every refresh raises OnStateChanged for listeners such as the parent
 * window. ClearPanel, also run from OnDestroy, removes the subscriptions Init made.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using LorvoRiaUtils.Events;
using Drameren;

public class UITinyShopWindowItem : MonoBehaviour
{
    [SerializeField] private UIBaseImage m_priceIcon;
    [SerializeField] private UILabel m_priceLabel;
    [SerializeField] private UILabel m_priceAmountLabel;
    [SerializeField] private GameObject m_disableContainer;
    [SerializeField] private GameObject m_resourcePanelAnchor;
    [SerializeField] private UIBaseButton m_buyButton;
    
    public event Action<UITinyShopWindowItem> OnStateChanged;
    
    private UISprite m_BuyButtonSprite;
    private UILocalizeLabel m_BuyButtonLabel;
    
    /// <summary>
    /// True once the slot holds at least the requested amount; buy clicks then do nothing.
    /// </summary>
    public bool m_isResourceEnough;
    private InventorySlot m_slot;
    private int m_requestedAmount;
    private int m_requiredAmount;
    private int m_buyPrice = 1;
    private UITinyShopWindow m_parentWindow;
    
    private UIUpgradePanelBigResourceItem m_requestPanel;
    private bool m_isInitialized;
    /// <summary>
    /// Copied from the item's m_cantBuy. It selects the guide mode when no crate is owned.
    /// </summary>
    private bool m_cantBuy;
    /// <summary>
    /// Owned crates that can yield this resource, ordered by first reward amount, largest first.
    /// The first entry is the one opened on click.
    /// </summary>
    private List<CrateItem> m_correspondingCrates;

    private int m_resourceId;
    private object m_SearchObject;

    public void Init(int resourceId, int requestedAmount, UITinyShopWindow parentWindow, object searchObject = null)
    {
        var prefab = DynamicContentProvider.Load("Prefabs/GUI/Windows/GridItems/UpgradePanelTinyResourceItem") as GameObject;
        
        var panel = Tools.Instantiate(prefab, m_resourcePanelAnchor);
        
        m_requestPanel = panel.GetComponent<UIUpgradePanelBigResourceItem>();
        
        m_resourceId = resourceId;
        
        // If the prefab has no panel component, the row stays uninitialized with no slot and no
        // subscriptions, and ClearPanel then skips unsubscribing.
        if (m_requestPanel == null)
        {
            return;
        }
        
        m_slot = InventoryManager.Instance.GetSlot(resourceId);
        m_requestedAmount = requestedAmount;
        // Shortfall clamped at zero: requesting 10 with 4 in stock gives 6, and with 12 in stock
        // gives 0.
        m_requiredAmount = Mathf.Max(m_requestedAmount - m_slot.Amount, 0);
        m_SearchObject = searchObject;
        
        m_requestPanel.transform.localPosition = Vector3.zero;
        m_requestPanel.ResourceIcon.TextureId = resourceId;
        m_requestPanel.ResourceLabel.text = m_requiredAmount.ToString();
        m_requestPanel.ResourceNameLabel.text = LocMan.GetStr(PrefabData<ItemManager>.Instance.GetItem(resourceId).m_itemNameKey).Shorten(17);
        
        var crateItems = PrefabData<ItemManager>.Instance.GetItems<CrateItem>(true);
        // Crates whose reward list contains this slot's item.
        var correspondingCrates = crateItems.Where(crate => crate.m_rewardItems.Any(ip => ip.m_ItemId == m_slot.ItemId)).ToList();
        
        // Keeps only crates the player holds at least one of, then sorts by the amount of each
        // crate's first reward, descending.
        m_correspondingCrates = correspondingCrates.Where(crate =>
        {
            var slot = InventoryManager.Instance.GetSlot(crate.m_itemId);
            return slot != null && slot.Amount > 0;
        }).OrderByDescending(crate => crate.m_rewardItems.First().m_Amount).ToList();

        m_cantBuy = PrefabData<ItemManager>.Instance.GetItem(resourceId).m_cantBuy;
        
        // Any gain or loss in the slot recomputes the shortfall and redraws the row.
        m_slot.OnItemAdd += RefreshRequiredAmount;
        m_slot.OnItemRemove += RefreshRequiredAmount;

        m_buyButton.OnButtonClick += OnBuyButtonClicked;

        m_BuyButtonSprite = m_buyButton.GetComponentInChildren<UISprite>();
        m_BuyButtonLabel = m_buyButton.GetComponentInChildren<UILocalizeLabel>();
        // Replaces the clamped value with the raw difference, which is negative when stock exceeds
        // the request. RefreshPanel writes it to the label only when stock is short, where it is
        // positive.
        m_requiredAmount = m_requestedAmount - m_slot.Amount;

        RefreshPanel();

        m_parentWindow = parentWindow;
        m_isInitialized = true;
    }

    private void RefreshRequiredAmount(InventorySlot slot, int amount)
    {
        m_requiredAmount = m_requestedAmount - slot.Amount;
        RefreshPanel();
    }

    private void RefreshPanel()
    {
        m_isResourceEnough = m_slot.Amount >= m_requestedAmount;

        // The overlay is shown when enough is held, and the button sprite is greyed to match.
        m_disableContainer.SetActive(m_isResourceEnough);
        if (m_isResourceEnough)
        {
            m_BuyButtonSprite.spriteName = "grey_button";
        }
        else
        {
            m_requestPanel.ResourceLabel.text = m_requiredAmount.ToString();
            // Crate mode comes before the other two modes. The price row shows the resource icon
            // and the first crate's first reward amount, e.g. "x50".
            if (m_correspondingCrates.Count > 0)
            {
                m_priceIcon.TextureId = m_slot.ItemId;
                m_priceLabel.text = LocMan.GetStr("tinyshop_existing_amount_label");
                m_priceAmountLabel.text = "x" + m_correspondingCrates.First().m_rewardItems.First().m_Amount.ToString();
                m_BuyButtonSprite.spriteName = "green_button";
                m_BuyButtonLabel.StringKey = "inventory_use_item";
            }
            else if (m_cantBuy)
            {
                m_priceIcon.gameObject.SetActive(false);
                m_priceLabel.gameObject.SetActive(false);
                m_priceAmountLabel.gameObject.SetActive(false);
                m_BuyButtonSprite.spriteName = "green_button";
                m_BuyButtonLabel.StringKey = "find_reputation";
            }
            else
            {
                // The price rounds up so the whole shortfall is covered: a shortfall of 25 at 10
                // per unit of money gives 2.5, which becomes 3.
                m_buyPrice = Mathf.CeilToInt((float)m_requiredAmount / (float)(m_slot.Item as ResourceItem).m_AmountPerOneGold);
                m_priceIcon.TextureId = 900003;
                m_priceLabel.text = LocMan.GetStr("price_caption_label");
                m_priceAmountLabel.text = m_buyPrice.ToString();
                m_BuyButtonSprite.spriteName = "gold_button";
                m_BuyButtonLabel.StringKey = "buy_button";
            }
        }

        // Raised on every refresh, including the one run inside Init.
        InvokeOnStateChanged();
    }

    public void ClearPanel()
    {
        // Skips a row whose Init returned early or never ran, where m_slot and the subscriptions
        // are not set.
        if(m_isInitialized)
        {
            m_slot.OnItemAdd -= RefreshRequiredAmount;
            m_slot.OnItemRemove -= RefreshRequiredAmount;
            m_buyButton.OnButtonClick -= OnBuyButtonClicked;
        }
    }

    private void OnDestroy()
    {
        ClearPanel();
    }

    private void OnBuyButtonClicked(UIBaseControl obj)
    {
        if (m_isResourceEnough)
        {
            return;
        }
        
        if (m_correspondingCrates.Count > 0)
        {
            var slot = InventoryManager.Instance.GetSlot(m_correspondingCrates.First().m_itemId);
            // When the crate slot holds its last crate, that crate is dropped from the list before
            // use, so later clicks move to the next crate or to another mode.
            if (slot.Amount == 1)
            {
                m_correspondingCrates.RemoveAt(0);
            }
            
            SoundManager.Instance.PlaySound("sfx_022");
            // Use returns the received item, which drives the flying animation.
            var item = slot.Use();
            CreateFlyingShield(item);
        }
        else if (m_cantBuy)
        {
            ShowGuide();
        }
        else
        {
            Pay price = new Pay();
            price.m_RealMoney = m_buyPrice;
            // When CheckWithdraw returns false, nothing is charged or given.
            if (!Tools.CheckWithdraw(price))
            {
                return;
            }
            
            // Read before Withdraw so that the change in PurchasedMoneyReal caused by this
            // purchase can be reported.
            int previouslyPurchasedAmount = PlayerProfileManager.Instance.PurchasedMoneyReal;
            Tools.Withdraw(price, GameTransactionContextType.shop, m_slot.ItemId);

            StatisticsManager.Instance.ReportShopPurchase(m_slot.ItemId.ToString(), m_slot.Item.StatisticsName, "mini_shop", m_requiredAmount,
                price, Mathf.Abs(PlayerProfileManager.Instance.PurchasedMoneyReal - previouslyPurchasedAmount));

            // Describes the bought stack for the flying animation; the deposit below builds its
            // own Pay with the same item and amount.
            ItemPrice bought = new ItemPrice() {m_ItemId = m_slot.ItemId, m_Amount = m_requiredAmount};
            
            Pay pay = new Pay()
            {
                m_Items = new List<ItemPrice>()
                {
                    new ItemPrice(m_slot.ItemId, m_requiredAmount)
                }
            };
            Tools.Deposit(pay, GameTransactionContextType.shop, m_slot.ItemId, true, 0);
            
            SoundManager.Instance.PlaySound("sfx_022");
            CreateFlyingShield(bought);
        }
    }

    private void ShowGuide()
    {
        m_parentWindow.Close();
        // Closes the parent window, then runs the search as a delayed action using the resource id
        // and search object stored by Init.
        DelayedActionController.Instance.SetDelayedAction(() =>
        {
            Guide.FindItem(m_resourceId, m_SearchObject);
        });
    }

    private void InvokeOnStateChanged()
    {
        if (OnStateChanged != null)
        {
            OnStateChanged.Invoke(this);
        }
    }
    
    private void CreateFlyingShield(ItemPrice recivedItem)
    {
        // Maps the anchor's position from the window camera to the top-layer camera, so the
        // animation starts over this row.
        var pos = Tools
            .ConvertFromOneCameraToAnother(m_parentWindow.WindowCamera, GUIManager.Instance.m_TopLayerCamera, m_resourcePanelAnchor.transform.position);     
        UiUtility.ShowFlyAnimationForItem(pos, recivedItem.m_Amount, recivedItem.m_ItemId);
    }
}
