using System;
using System.Collections.Generic;
using System.Linq;
using Drameren;
using UnityEngine;

/// <summary>
/// Ячейка инвентаря: количество предметов одного вида с пределом (предел предмета + бонусы складов).
/// Ящики (CrateItem) в ячейке можно открыть: Use() выдаёт их содержимое (и показывает его в UICrateOpenWindow, если у ящика m_ShowCollectWindow).
/// </summary>
public class InventorySlot : IInventoryItem
{
    private int m_Amount;
    private int m_BonusAmountLimit;

    public InventorySlot(BaseItem item, int amount = 0)
    {
        Item = item;
        m_Amount = Mathf.Max(0, amount);
    }

    public event Action<IInventoryItem> OnRefresh;
    public event Action<InventorySlot, int> OnItemAdd;
    public event Action<InventorySlot, int> OnItemRemove;
    public event Action<InventorySlot> OnAmountChange;
    public event Action<InventorySlot, int> OnBonusChange;

    public BaseItem Item { get; private set; }

    public int ItemId { get { return Item.m_itemId; } }

    public string Name { get { return LocMan.GetStr(Item.m_itemNameKey); } }

    public int Amount { get { return m_Amount; } }

    /// <summary>Прибавка к пределу от бонусов (складов); задаёт InventoryManager</summary>
    public int BonusAmountLimit
    {
        get { return m_BonusAmountLimit; }
        set
        {
            int delta = value - m_BonusAmountLimit;
            m_BonusAmountLimit = value;
            if (delta != 0 && OnBonusChange != null)
                OnBonusChange(this, delta);
        }
    }

    public bool AmountLimitEnabled { get { return Item.m_InventoryAmountLimit > 0; } }

    public int AmountLimit { get { return AmountLimitEnabled ? Item.m_InventoryAmountLimit + BonusAmountLimit : int.MaxValue; } }

    public bool Visible { get { return !Item.m_InventoryHide; } }

    public bool Usable { get { return m_Amount > 0 && Item is CrateItem; } }

    public bool Occupied { get { return false; } }

    public bool Exploitable { get { return false; } }

    /// <param name="checkLimit">true - не больше предела ячейки</param>
    /// <returns>Сколько добавлено</returns>
    public int AddItems(int amount, bool checkLimit = true)
    {
        int limit = Math.Min(checkLimit ? AmountLimit : int.MaxValue, Item.InventoryAmountClamp);
        int added = Mathf.Clamp(amount, 0, Math.Max(0, limit - m_Amount));
        if (added > 0)
        {
            m_Amount += added;
            Changed(OnItemAdd, added);
        }
        return added;
    }

    public int AddItemsUnlimited(int amount = 1)
    {
        return AddItems(amount, false);
    }

    /// <returns>Сколько снято</returns>
    public int RemoveItems(int amount)
    {
        int removed = Mathf.Clamp(amount, 0, m_Amount);
        if (removed > 0)
        {
            m_Amount -= removed;
            Changed(OnItemRemove, removed);
        }
        return removed;
    }

    /// <summary>Открыть ящик: снимается один, его содержимое поступает в инвентарь</summary>
    /// <returns>Первый полученный предмет или null</returns>
    public ItemPrice Use()
    {
        var crate = Item as CrateItem;
        if (!Usable || crate == null)
            return null;
        RemoveItems(1);
        var items = new List<ItemPrice>();
        if (crate.m_rewardItems != null)
            items.AddRange(crate.m_rewardItems.Where(p => p != null && p.m_Amount > 0).Select(p => p.Clone()));
        if (crate.m_completeRewards != null)
            items.AddRange(crate.m_completeRewards.CreateRandomRewardPay(1f, true));
        Tools.Deposit(new Pay { m_Items = items }, GameTransactionContextType.Unknown, ItemId, false);
        if (crate.m_ShowCollectWindow)
            WindowsManager.Instance.OpenWindow("UICrateOpenWindow", new CrateOpenWindowData(crate, new List<List<ItemPrice>> { items }));
        return items.FirstOrDefault();
    }

    private void Changed(Action<InventorySlot, int> handler, int amount)
    {
        if (handler != null)
            handler(this, amount);
        if (OnAmountChange != null)
            OnAmountChange(this);
        if (OnRefresh != null)
            OnRefresh(this);
    }

    public override string ToString()
    {
        return string.Format("[InventorySlot: ItemId={0} Amount={1}]", ItemId, m_Amount);
    }
}
