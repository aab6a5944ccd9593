using System;
using System.Collections.Generic;

/// <summary>
/// Keeps the lock state of an item's lock parameters and tells when it changes; stored with its owner.
/// </summary>
public class ItemDynamicLockParametrContainer
{
    private readonly BaseItem m_Item;
    private bool? m_Locked;

    public event Action<ItemDynamicLockParametrContainer> OnLockParametrChange;

    public ItemDynamicLockParametrContainer(BaseItem item)
    {
        m_Item = item;
    }

    /// <summary>Current lock state; re-evaluated (and a change reported) while locked or when checkDrop is set.</summary>
    public bool Locked(bool checkDrop = false)
    {
        if (m_Item != null && (checkDrop || m_Locked != false))
        {
            bool locked = !m_Item.CheckUnlock();
            bool changed = m_Locked.HasValue && locked != m_Locked.Value;
            m_Locked = locked;
            if (changed)
            {
                if (OnLockParametrChange != null)
                {
                    OnLockParametrChange(this);
                }
            }
        }
        return m_Locked == true;
    }

    public void Store(Dictionary<string, object> gameData)
    {
        gameData["locked"] = Locked();
    }

    public void Restore(Dictionary<string, object> gameData)
    {
        m_Locked = gameData.GetBool("locked", true);
    }
}
