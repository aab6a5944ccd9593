/*
 * Keeps one warehouse resource entry showing its item's current inventory amount. Setting ItemId
 * redraws the entry at once; Start draws it again and subscribes to inventory add and remove, and
 * OnDestroy unsubscribes.
 */
using UnityEngine;
using ItemData;

public class UIWarehouseResourceItem : MonoBehaviour
{

    private int m_itemId;

    /// <summary>
    /// Gets or sets the item identifier.
    /// </summary>
    public int ItemId
    {
        get
        {
            return m_itemId;
        }
        set
        {
            m_itemId = value;
            // Redraws immediately so the entry is filled as soon as the id is set, provided Awake
            // has already found the panel.
            Setup();
        }
    }

    private UIResourceItem m_resourceItemPanel;


    void Awake()
    {
        m_resourceItemPanel = GetComponent<UIResourceItem>();
    }

    // Use this for initialization
    void Start()
    {
        // An id of zero means no item, so nothing is subscribed or drawn.
        if (m_itemId != 0 && InventoryManager.Instance != null)
        {
            InventoryManager.Instance.OnItemAdd += OnResourceChange;
            InventoryManager.Instance.OnItemRemove += OnResourceChange;
        }

        Setup();
    }

    void OnDestroy()
    {
        if (InventoryManager.Instance != null)
        {
            InventoryManager.Instance.OnItemAdd -= OnResourceChange;
            InventoryManager.Instance.OnItemRemove -= OnResourceChange;
        }
    }

    private void Setup()
    {
        if (m_itemId != 0 && InventoryManager.Instance != null && m_resourceItemPanel != null)
        {
            InventorySlot resourceSlot = InventoryManager.Instance.GetSlot(m_itemId);
            // A limited slot shows the amount over the limit, such as 30/100; an unlimited slot
            // shows only the amount.
            if (resourceSlot.AmountLimitEnabled)
            {
                m_resourceItemPanel.Init(resourceSlot.Name, m_itemId, string.Format("{0}/{1}", resourceSlot.Amount, resourceSlot.AmountLimit));
            }
            else
            {
                m_resourceItemPanel.Init(resourceSlot.Name, m_itemId, resourceSlot.Amount.ToString());
            }
        }
    }

    void OnResourceChange(InventorySlot slot, int amount)
    {
        // Both events arrive for every slot; only the slot whose id matches this entry redraws it.
        if (slot.ItemId == m_itemId && InventoryManager.Instance != null && m_resourceItemPanel != null)
        {
            if (slot.AmountLimitEnabled)
            {
                m_resourceItemPanel.Init(slot.Name, m_itemId, string.Format("{0}/{1}", slot.Amount, slot.AmountLimit));
            }
            else
            {
                m_resourceItemPanel.Init(slot.Name, m_itemId, slot.Amount.ToString());
            }

        }
    }
}
