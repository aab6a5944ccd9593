using System;
using System.Collections.Generic;
using System.Linq;

/// The player's inventory: a slot for every item. Shared items are kept for all locations,
/// the others for each location apart. Warehouses raise the slots' amount limits.
public class InventoryManager : BaseManager, IStorable
{
    private const string KEY_SHARED = "shared";
    private const string KEY_LOCATIONS = "locations";

    private Dictionary<int, InventorySlot> m_Slots = new Dictionary<int, InventorySlot>();
    private List<IBonusItemAmountLimitProvider> m_BonusProviders = new List<IBonusItemAmountLimitProvider>();
    private Dictionary<string, object> m_LocationsData = new Dictionary<string, object>();

    public event Action<InventorySlot, int> OnItemAdd;
    public event Action<InventorySlot, int> OnItemRemove;
    public event Action<InventorySlot, int> OnBonusChange;

    public static InventoryManager Instance
    {
        get { return GameManager.Instance != null ? GameManager.Instance.GetManager<InventoryManager>() : null; }
    }

    public override void Init()
    {
        base.Init();
        foreach (BaseItem item in ItemManager.Instance.GetItems<BaseItem>())
        {
            GetSlot(item.m_itemId);
        }
    }

    /// The slot of the item, or null for an unknown item.
    public InventorySlot GetSlot(int itemId)
    {
        InventorySlot slot;
        if (!m_Slots.TryGetValue(itemId, out slot))
        {
            BaseItem item = ItemManager.Instance.GetItem(itemId);
            if (item == null)
            {
                return null;
            }
            slot = new InventorySlot(item);
            slot.BonusAmountLimit = GetBonusAmount(itemId);
            slot.OnItemAdd += (s, amount) => Raise(OnItemAdd, s, amount);
            slot.OnItemRemove += (s, amount) => Raise(OnItemRemove, s, amount);
            slot.OnBonusChange += (s, amount) => Raise(OnBonusChange, s, amount);
            m_Slots[itemId] = slot;
        }
        return slot;
    }

    public IEnumerable<InventorySlot> GetSlots()
    {
        return m_Slots.Values;
    }

    /// How many more of the item fit into the inventory, counting the drops still lying on the map.
    public static int AmountUntilInventoryOverload(int itemId)
    {
        InventorySlot slot = Instance.GetSlot(itemId);
        if (slot == null)
        {
            return 0;
        }
        int limit = Math.Min(slot.AmountLimit, slot.Item.InventoryAmountClamp);
        if (limit == int.MaxValue)
        {
            return int.MaxValue;
        }
        int dropped = DropManager.Instance.DropRegistry.OfType<ItemDrop>().Where(d => d.ItemId == itemId).Sum(d => d.Amount);
        return Math.Max(0, limit - slot.Amount - dropped);
    }

    public static bool PossibleInventoryOverload(int itemId)
    {
        return AmountUntilInventoryOverload(itemId) <= 0;
    }

    public void RegisterBonusAmountLimitProvider(IBonusItemAmountLimitProvider provider)
    {
        if (!m_BonusProviders.Contains(provider))
        {
            m_BonusProviders.Add(provider);
            provider.OnBonusUpdate += RefreshBonuses;
            RefreshBonuses(provider);
        }
    }

    public void UnregisterBonusAmountLimitProvider(IBonusItemAmountLimitProvider provider)
    {
        if (m_BonusProviders.Remove(provider))
        {
            provider.OnBonusUpdate -= RefreshBonuses;
            RefreshBonuses(provider);
        }
    }

    /// Forgets the items kept for a location (the location starts anew).
    public void ResetLocationData(int locationItemId)
    {
        m_LocationsData.Remove(locationItemId.ToString());
        if (locationItemId == GameManager.LocationItemId)
        {
            foreach (InventorySlot slot in m_Slots.Values.Where(s => !s.Item.Shared))
            {
                slot.RemoveItems(slot.Amount);
            }
        }
    }

    public void Store(Dictionary<string, object> gameData)
    {
        gameData[KEY_SHARED] = StoreSlots(true);
        m_LocationsData[GameManager.LocationItemId.ToString()] = StoreSlots(false);
        gameData[KEY_LOCATIONS] = m_LocationsData;
    }

    public bool Restore(Dictionary<string, object> gameData)
    {
        m_LocationsData = gameData.GetData(KEY_LOCATIONS);
        var amounts = new Dictionary<int, int>();
        foreach (object entry in gameData.GetList(KEY_SHARED).Concat(m_LocationsData.GetList(GameManager.LocationItemId.ToString())))
        {
            var price = new ItemPrice();
            var data = entry as Dictionary<string, object>;
            if (data != null && price.Restore(data))
            {
                amounts[price.m_ItemId] = price.m_Amount;
            }
        }
        foreach (InventorySlot slot in m_Slots.Values.ToList())
        {
            int amount;
            amounts.TryGetValue(slot.ItemId, out amount);
            slot.RemoveItems(slot.Amount);
            slot.AddItemsUnlimited(amount);
        }
        foreach (var pair in amounts.Where(p => !m_Slots.ContainsKey(p.Key)))
        {
            InventorySlot slot = GetSlot(pair.Key);
            if (slot != null)
            {
                slot.AddItemsUnlimited(pair.Value);
            }
        }
        // a location with no items kept yet (a new profile, a location started anew) begins with its start items
        if (!m_LocationsData.ContainsKey(GameManager.LocationItemId.ToString()))
        {
            Location location = LocationManager.Instance.FindLocation(GameManager.LocationItemId);
            LocationItem mainLocation = ItemManager.Instance.GetItem(GameManager.LocationItemId) as LocationItem;
            foreach (ItemPrice price in location != null ? location.GetStarterResourcesPack() : mainLocation.m_StartItems)
            {
                GetSlot(price.m_ItemId).AddItems(price.m_Amount);
            }
        }
        return true;
    }

    private List<object> StoreSlots(bool shared)
    {
        var result = new List<object>();
        foreach (InventorySlot slot in m_Slots.Values.Where(s => s.Amount > 0 && s.Item.Shared == shared))
        {
            var data = new Dictionary<string, object>();
            new ItemPrice(slot.ItemId, slot.Amount).Store(data);
            result.Add(data);
        }
        return result;
    }

    private int GetBonusAmount(int itemId)
    {
        return m_BonusProviders.Sum(p => p.GetBonusAmount(itemId));
    }

    private void RefreshBonuses(IBonusItemAmountLimitProvider provider)
    {
        foreach (InventorySlot slot in m_Slots.Values)
        {
            slot.BonusAmountLimit = GetBonusAmount(slot.ItemId);
        }
    }

    private static void Raise(Action<InventorySlot, int> handler, InventorySlot slot, int amount)
    {
        if (handler != null)
        {
            handler(slot, amount);
        }
    }
}
