/*
 * Tracks a quest goal of owning some quantity of one item and shows where to craft or buy it.
 * Activation subscribes to the inventory or transport events that fit the item's kind and syncs
 * Value with the current count. Each of those events recounts through CheckCondition, OnCompleted
 * removes the subscriptions, OnAccelerated deposits the shortfall, and OnShowGuide queues steps
 * toward the craft or shop window.
 */
using System;
using System.Linq;
using Random = UnityEngine.Random;

/// <summary>
/// Задание "Приобретите указанный предмет".
/// </summary>
public class GetItemTask : QuestTask
{
    /// <summary>
    /// Target item; its runtime type decides which events are watched and how GetItemsCount counts.
    /// </summary>
    BaseItem m_Item;

    public GetItemTask(GetItemTaskItem item)
        : base(item)
    {
        m_Item = PrefabData<ItemManager>.Instance.GetItem(item.m_TargetItemId);
    }

    /// <summary>
    /// Subscribing before the initial CheckCondition means the count read at activation is followed
    /// by every later change.
    /// </summary>
    protected override void OnActivated()
    {
        if ((m_Item is CrateItem) || (m_Item is ThingItem) || (m_Item is ResourceItem) ||
            (m_Item is AdministratorItem))
        {
            InventorySlot slot = InventoryManager.Instance.GetSlot(m_Item.m_itemId);
            if (slot != null)
            {
                slot.OnItemAdd += OnItemAddedToInventory;
            }
        }
        else if (m_Item is TransportItem)
        {
            TransportManager.Instance.OnEngineRegister += OnEngineRegistered;
            TransportManager.Instance.OnEngineUnregister += OnEngineUnregistered;
        }
        else if (m_Item is WagonItem)
        {
            TransportManager.Instance.OnWagonRegister += OnWagonRegistered;
            TransportManager.Instance.OnWagonUnregister += OnWagonUnregistered;
        }

        CheckCondition();
    }

    /// <summary>
    /// Mirrors the branches of OnActivated to remove exactly the handlers added there; the slot is
    /// looked up again rather than stored.
    /// </summary>
    protected override void OnCompleted() 
    {
        if ((m_Item is CrateItem) || (m_Item is ThingItem) || (m_Item is ResourceItem) ||
            (m_Item is AdministratorItem))
        {
            InventorySlot slot = InventoryManager.Instance.GetSlot(m_Item.m_itemId);
            if (slot != null)
            {
                slot.OnItemAdd -= OnItemAddedToInventory;
            }
        }
        else if (m_Item is TransportItem)
        {
            TransportManager.Instance.OnEngineRegister -= OnEngineRegistered;
            TransportManager.Instance.OnEngineUnregister -= OnEngineUnregistered;
        }
        else if (m_Item is WagonItem)
        {
            TransportManager.Instance.OnWagonRegister -= OnWagonRegistered;
            TransportManager.Instance.OnWagonUnregister -= OnWagonUnregistered;
        }
    }

    void OnItemAddedToInventory (InventorySlot slot, int amount)
    {
        CheckCondition();
    }

    void OnEngineRegistered(TransportEngine engine)
    {
        CheckCondition();
    }

    void OnWagonRegistered(TransportWagon wagon)
    {
        CheckCondition();
    }

    void OnEngineUnregistered(TransportEngine engine)
    {
        CheckCondition();
    }

    void OnWagonUnregistered(TransportWagon wagon)
    {
        CheckCondition();
    }

    void OnEngineUpgradeFinished(TransportEngine obj)
    {
        CheckCondition();
    }

    /// <summary>
    /// Sends the difference to IncreaseValue so that Value ends equal to the count: Value 4 with 3
    /// owned gives a step of -1.
    /// </summary>
    private void CheckCondition()
    {
        int newValue = GetItemsCount() - Value;
        this.IncreaseValue(newValue);
    }

    /// <summary>
    /// Crafting is checked before the shop; an item with neither section leaves the queue empty
    /// when it is started.
    /// </summary>
    public override void OnShowGuide()
    {
        ActionQueue queue = ActionQueue.CreateActionQueue();

        ShopSection shopSection;
        UICraftWindow.WindowSection craftSection;

        if (ItemHelper.GetCraftSection(m_Item, out craftSection))
        {
            // The craft button is highlighted only when no window is open, but the context step
            // that focuses the item and its section is always queued.
            if (WindowsManager.Instance.ActiveWindow == null)
            {
                ActionHighlightGuiButton actionHighlightGuiButton = BaseAction.CreateAction<ActionHighlightGuiButton>();
                actionHighlightGuiButton.m_Button = GUIManager.Instance.BottomHudPanel.LeftPanel.m_CraftButton;
                queue.AddAction(actionHighlightGuiButton);
            }

            UICraftWindow.ContextData context = new UICraftWindow.ContextData();
            context.m_FocusItemId = m_Item.m_itemId;
            context.m_FocusWindowSection = craftSection;

            ActionSendContexToWindow actionSendContext = BaseAction.CreateAction<ActionSendContexToWindow>();
            actionSendContext.m_WindowTypeName = typeof(UICraftWindow).Name;
            actionSendContext.m_WindowContext = context;
            queue.AddAction(actionSendContext);
        }
        else if (ItemHelper.GetShopSection(m_Item, out shopSection))
        {
            // Raw resources skip the shop: the queue is cancelled and the resource search guide
            // runs instead.
            if (shopSection == ShopSection.RAW)
            {
                queue.CancelQueue();
                Guide.FindResource(m_Item.m_itemId, true);
                return;
            }

            if (WindowsManager.Instance.ActiveWindow == null)
            {
                ActionHighlightGuiButton actionHighlightGuiButton = BaseAction.CreateAction<ActionHighlightGuiButton>();
                actionHighlightGuiButton.m_Button = GUIManager.Instance.BottomHudPanel.LeftPanel.m_ShopButton;
                queue.AddAction(actionHighlightGuiButton);
            }

            UIShopWindow.Context context = new UIShopWindow.Context();
            context.m_ShopSection = shopSection;
            context.m_HighlightedItemId = m_Item.m_itemId;
            context.m_FocusOnHighlightedItem = true;

            ActionSendContexToWindow actionSendContext = BaseAction.CreateAction<ActionSendContexToWindow>();
            actionSendContext.m_WindowTypeName = typeof(UIShopWindow).Name;
            actionSendContext.m_WindowContext = context;
            queue.AddAction(actionSendContext);
        }
        
        queue.StartQueue();
    }

    /// <summary>
    /// Counts the slot amount for inventory kinds and the matching engines or wagons for transport
    /// kinds; any other kind or a missing slot gives 0.
    /// </summary>
    private int GetItemsCount()
    {
        int count = 0;

        if ((m_Item is CrateItem) || (m_Item is ThingItem) || (m_Item is ResourceItem) ||
            (m_Item is AdministratorItem))
        {
            InventorySlot slot = InventoryManager.Instance.GetSlot(m_Item.m_itemId);
            if (slot != null)
            {
                count = slot.Amount;
            }
        }
        else if (m_Item is TransportItem)
        {
            count = TransportManager.Instance.Engines.Count(e => e.ItemData == m_Item);
        }
        else if (m_Item is WagonItem)
        {
            count = TransportManager.Instance.Wagons.Count(w => w.ItemData == m_Item);
        }

        return count;
    }

    /// <summary>
    /// With TargetValue 5 and 2 owned, three units are deposited; nothing is deposited when the
    /// target is met or the item has no inventory slot.
    /// </summary>
    protected override void OnAccelerated()
    {
        int delta = TargetValue - GetItemsCount();
        if (delta > 0)
        {
            InventorySlot slot = InventoryManager.Instance.GetSlot(m_Item.m_itemId);

            if (slot != null)
            {
                Drameren.Pay pay = new Drameren.Pay { m_Items = new System.Collections.Generic.List<ItemPrice> { new ItemPrice(slot.ItemId, delta) } };
                Drameren.Tools.Deposit(pay, GameTransactionContextType.quest, ItemData.m_itemId, true);
            }
        }
    }
}
