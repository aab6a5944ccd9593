/*
 * Tracks per-item purchase cooldowns. RegisterPurchase starts a countdown from the item's
 * configured cooldown. Tick counts every active entry down by the elapsed time and drops the ones
 * that reach zero. Store and Restore write and read the active entries under the cooldowns key of
 * the game data dictionary. CooldownStarted and CooldownFinished report item ids as entries are
 * started and as they expire.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SystemProxy;
using UnityEngine;

public class LimitedPurchasesManager : BaseManager, IStorable, ITickable
{
    private const string KEY_COOLDOWNS_DATA = "cooldowns";
    private const string KEY_COOLDOWN_ITEMID = "itemId";
    private const string KEY_COOLDOWN_SECONDS = "cooldownInSeconds";
        
    /// <summary>
    /// Active cooldowns; RegisterPurchase keeps at most one entry per item id, and an entry stays
    /// until Tick sees its remaining seconds at or below zero.
    /// </summary>
    private List<CooldownData> m_Cooldowns = new List<CooldownData>();
    /// <summary>
    /// Kept as a field and cleared after each use; Tick collects expired entries here and removes
    /// them only after enumerating m_Cooldowns, because removing from a List inside its own foreach
    /// throws.
    /// </summary>
    private List<CooldownData> m_TempListItemsToRemove = new List<CooldownData>();

    public event Action<int> CooldownStarted;
    public event Action<int> CooldownFinished;

    public static LimitedPurchasesManager Instance
    {
        get { return GameManager.Instance != null ? GameManager.Instance.GetManager<LimitedPurchasesManager>() : null; }
    }

    public FreeDetailsCrateTrackingController FreeDetailsCrateTrackingController { get; private set; }

    public bool IsPurchasingLimited(BaseItem item)
    {
        // Any positive configured cooldown makes the item limited; zero or negative means
        // purchases are not tracked.
        return item.m_PurchaseCooldownInSeconds > 0;
    }

    public float GetInitialPurchasingCooldownInSeconds(BaseItem item)
    {
        return item.m_PurchaseCooldownInSeconds;
    }

    public float GetCurrentPurchasingCooldownInSeconds(BaseItem item)
    {
        // Remaining seconds from the item's entry, or 0 when the item has no entry.
        var desiredItem = m_Cooldowns.FirstOrDefault(c => c.itemId == item.m_itemId);

        if (desiredItem != null)
        {
            return desiredItem.cooldownInSeconds;
        }

        return 0f;
    }

    public CooldownData GetRawCooldownDataForItem(BaseItem item)
    {
        // Returns the stored entry object itself, so changing its fields changes the live
        // countdown; null when the item has no entry.
        return m_Cooldowns.FirstOrDefault(c => c.itemId == item.m_itemId);
    }

    public void RegisterPurchase(BaseItem item)
    {
        // Items without a positive configured cooldown are ignored and raise no event.
        var initialCooldown = GetInitialPurchasingCooldownInSeconds(item);

        if (initialCooldown > 0f)
        {
            var desiredItem = m_Cooldowns.FirstOrDefault(c => c.itemId == item.m_itemId);

            if (desiredItem == null)
            {
                m_Cooldowns.Add(new CooldownData()
                {
                    itemId = item.m_itemId,
                    cooldownInSeconds = initialCooldown
                });
            }
            else
            {
                // An existing entry is overwritten with the full cooldown rather than duplicated;
                // CooldownStarted still fires below.
                desiredItem.cooldownInSeconds = initialCooldown;

                Debug.LogError("Limited item is on cooldown, but purchase has been made. Reseting cooldown");
            }
            
            if (CooldownStarted != null)
            {
                CooldownStarted(item.m_itemId);
            }
        }
    }

    public void ResetItemCooldown(int itemId)
    {
        var desiredItem = m_Cooldowns.FirstOrDefault(arg => arg.itemId == itemId);

        if (desiredItem != null)
        {
            // The entry is zeroed rather than removed, so the next Tick removes it and raises
            // CooldownFinished; unknown ids are ignored.
            desiredItem.cooldownInSeconds = 0f;
        }
    }

    public override void OnInstanceStart()
    {
        base.OnInstanceStart();
        // The property stays null until the manager's start callback has run.
        FreeDetailsCrateTrackingController = new FreeDetailsCrateTrackingController();
    }

    /// <summary>
    /// Example: an entry with 1.0 s left and a deltaTime of 1.5 drops to -0.5, is collected, fires
    /// CooldownFinished once and is removed within the same call.
    /// </summary>
    public void Tick(float deltaTime)
    {
        foreach (var cooldownData in m_Cooldowns)
        {
            cooldownData.cooldownInSeconds -= deltaTime;

            if (cooldownData.cooldownInSeconds <= 0f)
            {
                m_TempListItemsToRemove.Add(cooldownData);
            }
        }

        if (m_TempListItemsToRemove.Any())
        {
            foreach (var cooldownData in m_TempListItemsToRemove)
            {
                // Handlers run while the entry is still in m_Cooldowns; it is removed right after
                // its event.
                if (CooldownFinished != null)
                {
                    CooldownFinished(cooldownData.itemId);
                }

                m_Cooldowns.Remove(cooldownData);
            }
            m_TempListItemsToRemove.Clear();
        }
    }

    public void Store(Dictionary<string, object> gameData)
    {
        // Each entry becomes a dictionary of item id and remaining seconds, and the list replaces
        // any previous value under the cooldowns key.
        var dataToStore = new List<object>();

        foreach (var cooldownData in m_Cooldowns)
        {
            var entryDict = new Dictionary<string, object>();

            entryDict[KEY_COOLDOWN_ITEMID] = cooldownData.itemId;
            entryDict[KEY_COOLDOWN_SECONDS] = cooldownData.cooldownInSeconds;

            dataToStore.Add(entryDict);
        }

        gameData[KEY_COOLDOWNS_DATA] = dataToStore;
    }

    public bool Restore(Dictionary<string, object> gameData)
    {
        // Without the key the current entries are kept unchanged; the method returns true in every
        // case.
        if (gameData.ContainsKey(KEY_COOLDOWNS_DATA))
        {
            m_Cooldowns = new List<CooldownData>();
            var cooldowns = gameData.GetList(KEY_COOLDOWNS_DATA);

            // Each list element is cast to Dictionary<string, object>; an element of any other
            // type throws InvalidCastException.
            foreach (Dictionary<string, object> cooldown in cooldowns)
            {
                var itemId = cooldown.GetInt(KEY_COOLDOWN_ITEMID, 0);
                var cooldownInSeconds = cooldown.GetFloat(KEY_COOLDOWN_SECONDS, 0f);

                // Entries with item id 0 or exactly zero seconds are dropped, which includes
                // missing fields because they default to those values; negative seconds are kept
                // and expire on the next Tick.
                if (itemId != 0 && cooldownInSeconds != 0f)
                {
                
                    m_Cooldowns.Add(new CooldownData()
                    {
                        itemId = itemId,
                        cooldownInSeconds = cooldownInSeconds
                    });
                }
            }
        }

        return true;
    }

    public class CooldownData
    {
        public int itemId;
        public float cooldownInSeconds;
    }
}
