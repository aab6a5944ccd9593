/*
 * Shows a warehouse quarter's level and a grid of stored resources, and offers a way to upgrade
 * it. OnOpened takes the WarehouseQuarterLogic context and closes at once if the quarter is
 * already upgrading. Otherwise it subscribes to the quarter's upgrade start, to inventory add and
 * remove, and to the buttons, and OnClosed undoes all of these. Any inventory change rebuilds the
 * grid through ClearResources followed by FillResources. The window closes itself when an upgrade
 * starts, or when it is focused while the quarter is upgrading. The guide region lets scripted
 * tutorials point at or press the upgrade button.
 */
using System;
using System.Linq;
using Drameren;
using UnityEngine;
using ItemData;
using LorvoRiaUtils.Enumerations;

public class UICityWarehouseView : UIBaseWindow, ITestScriptEntity
{
    public WarehouseQuarterLogic m_logic;

    [SerializeField]
    private UILabel m_quarterLevel;

    [SerializeField]
    private UIWindowCaption m_WindowLabel;

    [SerializeField]
    private UILabel m_quarterOnNextLevel;

    [SerializeField]
    private UIAllignedGridPlus m_ResourceGrid;

    [SerializeField]
    private UIBaseButton m_closeButton;

    [SerializeField]
    private UIBaseButton m_upgradeButton;
    
    [SerializeField]
    private UIResizer[] m_Resizers;
    
    [SerializeField]
    private GameObject m_ResizableObject;

    /// <summary>
    /// Height of the resizable object when the window opens. FillResources uses it as the base
    /// height, so repeated rebuilds do not keep adding rows.
    /// </summary>
    float m_OldHeight;
    protected override void OnFocused()
    {
        if (m_logic.State == QuarterState.Upgrading)
        {
            Close();
            return;
        }
    }

    protected override void PlaySoundOnOpen()
    {
        SoundManager.Instance.PlaySound("sfx_019");
    }
    
    protected override void OnOpened(object context)
    {
        m_OldHeight = m_ResizableObject.transform.localScale.y;
        if (context != null)
        {
            m_logic = (WarehouseQuarterLogic)context;
            
            if (m_logic.State == QuarterState.Upgrading)
            {
                Close();
                return;
            }

            m_logic.OnStartUpgrading += OnStartUpgrading;
            
            if (m_WindowLabel != null)
            {
                m_WindowLabel.text = LocMan.GetStr(m_logic.m_item.m_itemNameKey);
            }

            InventoryManager.Instance.OnItemAdd += OnInventoryChange;
            InventoryManager.Instance.OnItemRemove += OnInventoryChange;

            if (m_closeButton != null)
            {
                m_closeButton.OnButtonClick += OnButtonCloseClick;
            }

            if (m_upgradeButton != null)
            {
                m_upgradeButton.OnButtonClick += OnButtonUpgradeClick;
            }

            RefreshQuarterLabels();
            FillResources();

            if (m_logic != null)
            {
                RefreshUpgradeButton();
            }

            // At maximum level there is no next upgrade, so the upgrade button and the first
            // sliced sprite under it are hidden.
            var outOfMax = m_upgradeButton.GetComponentInChildren<UISlicedSprite>();
            if (outOfMax != null)
            if (m_logic.m_itemNextUpgrade == null)
            {
                outOfMax.gameObject.SetActive(false);
                m_upgradeButton.gameObject.SetActive(false);
            }
        }
    }
    
    private void OnStartUpgrading()
    {
        Close();
    }

    private void FillResources()
    {
        // Leaves out Money, Glory and any resource whose location check fails; the cast gives the
        // filtered sequence the ResourceItem element type used below.
        var resources = PrefabData<ItemManager>.Instance.GetItems<ResourceItem>(true).Where(r => r.m_ResourceType != ResourceType.Money && r.m_ResourceType != ResourceType.Glory && r.CheckUnlockLocation()) as System.Collections.Generic.IEnumerable<ResourceItem>;
        foreach (var resource in resources)
        {
            UIResourceItem res = Tools.CreateBigResourceItem(m_ResourceGrid.gameObject);
            // On an active object, AddComponent runs Awake, which finds the UIResourceItem, before
            // ItemId is assigned. The setter's Setup can therefore fill the panel straight away.
            UIWarehouseResourceItem warehouseResource = res.gameObject.AddComponent<UIWarehouseResourceItem>();
            warehouseResource.ItemId = resource.m_itemId;
            warehouseResource.name = resource.m_sortIndex.ToString() + " ResourceItem";
            
        }
        // At most one extra row is added. With maxPerLine 5, both seven and twelve resources give
        // the old height plus one cellHeight, and five or fewer give the old height.
        if (resources.Count() > m_ResourceGrid.maxPerLine)
        {
            m_ResizableObject.transform.localScale = new Vector3(m_ResizableObject.transform.localScale.x, m_OldHeight + m_ResourceGrid.cellHeight, m_ResizableObject.transform.localScale.z);
        }
        else
        {
            m_ResizableObject.transform.localScale = new Vector3(m_ResizableObject.transform.localScale.x, m_OldHeight, m_ResizableObject.transform.localScale.z);
        }
        // Resizers are refreshed after the height changes, then the grid lays out the new entries.
        for (int i = 0; i < m_Resizers.Length; i++)
        {
            m_Resizers[i].UpdateSize();
        }
        m_ResourceGrid.Reposition();
    }
    
    private void ClearResources()
    {
        // Removes every entry so that FillResources can rebuild the grid without duplicates.
        Drameren.Tools.DestroyAllChildren(m_ResourceGrid.transform);
    }

    void RefreshUpgradeButton()
    {
        if (m_logic != null)
        {
            m_upgradeButton.enabled = m_logic.IsCanUpgrade();
        }
    }
    
    void RefreshQuarterLabels()
    {
        if (m_logic != null)
        {
            m_quarterLevel.text = LocMan.GetStrFormat("basic_level", m_logic.m_item.m_itemLevel);
            if (m_logic.m_itemNextUpgrade == null)
            {
                m_quarterOnNextLevel.text = LocMan.GetStr("max_level_reached");
            }
            else
            {
                m_quarterOnNextLevel.text = LocMan.GetStr("warehouse_on_next_level_caption");
            }
        }
    }
    
    void OnInventoryChange(InventorySlot slot, int amount)
    {
        ClearResources();
        FillResources();
    }
    
    void OnButtonCloseClick(object data)
    {
        Close();
    }
    
    void OnButtonUpgradeClick(object data)
    {
        // The administration level check runs first, then the maximum level check. The upgrade
        // window opens only when both pass, with this quarter's logic as its context.
        if (!Drameren.Tools.CheckAdministrationLevelForQuarterUpgrade(m_logic))
        {
            return;
        }

        if (m_logic.m_itemNextUpgrade == null)
        {
            UiUtility.ShowMessageLocalized("max_level_reached");
            return;
        }
        
        WindowsManager.Instance.OpenWindow("UIQuarterUpgradeWindow", m_logic, false, false);
    }
    
    void Start()
    {
    }

    void Update()
    {
    }
    
    void OnDestroy()
    {
    }


    protected override void OnClosed()
    {
        InventoryManager.Instance.OnItemAdd -= OnInventoryChange;
        InventoryManager.Instance.OnItemRemove -= OnInventoryChange;

        if (m_logic != null)
        {
            m_logic.OnStartUpgrading -= OnStartUpgrading;
        }

        if (m_closeButton != null)
        {
            m_closeButton.OnButtonClick -= OnButtonCloseClick;
        }

        if (m_upgradeButton != null)
        {
            m_upgradeButton.OnButtonClick -= OnButtonUpgradeClick;
        }
    }

    #region Guide Logic

    public void ShowUpgradeGuidePointerIDs(int[] IDs)
    {
        // Shows the pointer only when this quarter's ID is in the list; for any other quarter the
        // queued guide actions are cancelled.
        if (IDs.Contains(m_logic.ID))
        {
            ShowUpgradeGuidePointer();
        }
        else
        {
            ActionQueue.CancelActionQueue();
        }
    }

    public void ShowUpgradeGuidePointer()
    {
        GUIManager.Instance.m_Pointer.ShowPointer(m_upgradeButton.transform, Vector3.zero, m_WindowCamera.GetComponent<Camera>(), this);
    }

    /// <summary>
    /// Only ComponentId.ButtonUpgrade is handled, by sending the event's string value to the
    /// upgrade button as a Unity message. True means handled.
    /// </summary>
    public bool CallEvent(ComponentId componentIdentifier, UIEventId eventIdentifier, int itemId)
    {
        if (componentIdentifier == ComponentId.ButtonUpgrade)
        {
            m_upgradeButton.SendMessage(eventIdentifier.GetStringValue());
            return true;
        }
        else
        {
            return false;
        }
    }

    #endregion
}
