/*
 * Runs a quarter window where the player spends an administrator from inventory to start a
 * contract, in a normal mode built on the quarter's level-1 contract and a gold mode built on its
 * level-2 contracts. OnOpened reads the quarter's contracts and maps each administrator found in a
 * level-2 start price to that contract and to the first reward's item id. It then builds one row
 * per held administrator. Update turns the draggable panel's vertical position into the current
 * row. Refresh and UpdateGoldAdministratorState set the image and price for the mode and row, and
 * store m_SelectedContract. OnStartButtonClick withdraws the price, drops an item and closes the
 * window.
 */
using System.Collections.Generic;
using System.Linq;
using Drameren;
using UnityEngine;


public class UIAcademyWindow : UIBaseWindow
{
    /// <summary>
    /// The two modes, switched by the two checkboxes; the mode decides whether m_NormalObjects or
    /// m_GoldObjects are active and what each row shows.
    /// </summary>
    private enum AdministratorWindowState
    {
        Administrator,
        GoldAdministrator,
    }

    private const int CONTRACTS_COUNT_MAX = 4;
    /// <summary>
    /// Texture shown when no gold administrator image applies: in normal mode, with no row chosen,
    /// or for an administrator that has no mapped reward.
    /// </summary>
    private int SILHOUETTE_TEXTURE_ID = 900015;

    /// <summary>
    /// One entry per held administrator, holding its item id and the held amount, in the same order
    /// as m_AdminItems and the panel pages; m_CurrentIndex indexes into it.
    /// </summary>
    private List<ItemPrice> m_AdminItemsForDisplay = new List<ItemPrice>();

    [SerializeField]
    private UIWindowCaption m_WindowCaption;
    [SerializeField]
    private UILabel m_DescriptionLabel;
    [SerializeField]
    private UIBaseButton m_StartButton;
    [SerializeField]
    private UIBaseButton m_CloseButton;
    [SerializeField]
    private UIBaseButton m_ScrollUpButton;
    [SerializeField]
    private UIBaseButton m_ScrollDownButton;
    [SerializeField]
    private UIGrid m_AdminItemsPanel;
    [SerializeField]
    private GameObject m_AdminItemPrefab;
    [SerializeField]
    private UIResourceItem m_ResourceItem;
    [SerializeField]
    private UIBaseImage m_AdminImage;

    [SerializeField]
    private UICheckbox m_AdministratorsCheckBox;
    [SerializeField]
    private UICheckbox m_GoldAdministratorsCheckBox;

    [SerializeField]
    private List<GameObject> m_GoldObjects;
    [SerializeField]
    private List<GameObject> m_NormalObjects;
    [SerializeField]
    private UIDraggablePanel m_DraggablePanel;

    /// <summary>
    /// Every level-2 contract of the quarter, in the order ItemManager returned them.
    /// </summary>
    private List<ContractItem> m_ContractItemForGoldAdministrator = new List<ContractItem>();

    private List<UIAcademyAdminItem> m_AdminItems = new List<UIAcademyAdminItem>();

    private ContractItem m_SelectedContract;
    /// <summary>
    /// Administrator item id to the first level-2 contract whose start price names it; later
    /// contracts naming the same administrator are ignored.
    /// </summary>
    private Dictionary<int, ContractItem> m_AdministratorsToContracts = new Dictionary<int, ContractItem>();
    /// <summary>
    /// First level-1 contract of the quarter, or null; with null, SetPriceByContract logs an error
    /// and hides the price.
    /// </summary>
    private ContractItem m_ContractItemForAdministrator = null;
    /// <summary>
    /// Administrator item id to the item id of its contract's first reward, which is used directly
    /// as the image TextureId in gold mode.
    /// </summary>
    private Dictionary<int, int> m_AdministratorsToGoldAdministrator = new Dictionary<int, int>();

    /// <summary>
    /// Stays -1 until Update sees the panel on a valid page; while it is -1 the start button does
    /// nothing and gold mode shows the silhouette.
    /// </summary>
    private int m_CurrentIndex = -1;
    private AdministratorWindowState m_CurrentWindowState = AdministratorWindowState.Administrator;

    public BaseQuarterLogic QuarterLogic { get; private set; }

    private void Update()
    {
        // Page index is the rounded ratio of panel Y to page size, e.g. Y 410 with page size 200
        // gives 2.05, so index 2. Negative indexes or ones past the list keep the previous row.
        int index = Mathf.RoundToInt(m_DraggablePanel.transform.localPosition.y / m_DraggablePanel.m_PageSize);
        if (index >= 0 && index != m_CurrentIndex)
        {
            if (index < m_AdminItemsForDisplay.Count)
            {
                m_CurrentIndex = index;

                // Only gold mode depends on the row, so only it is refreshed when the page
                // changes.
                if (m_CurrentWindowState == AdministratorWindowState.GoldAdministrator)
                {
                    UpdateGoldAdministratorState();
                }
            }
        }
    }

    /// <summary>
    /// Pushes the current mode into every row, the mode-specific objects, the image, the
    /// description and the price; called after any mode change.
    /// </summary>
    private void Refresh()
    {
        foreach (var item in m_AdminItems)
        {
            item.Refresh(m_CurrentWindowState == AdministratorWindowState.GoldAdministrator);
        }

        foreach (var item in m_NormalObjects)
        {
            item.SetActive(m_CurrentWindowState == AdministratorWindowState.Administrator);
        }

        foreach (var item in m_GoldObjects)
        {
            item.SetActive(m_CurrentWindowState == AdministratorWindowState.GoldAdministrator);
        }

        if (m_CurrentWindowState == AdministratorWindowState.Administrator)
        {
            m_AdminImage.TextureId = SILHOUETTE_TEXTURE_ID;

            m_DescriptionLabel.text = LocMan.GetStr(QuarterLogic.m_item.m_itemDescriptionKey);

            // Normal mode always prices the single level-1 contract, whichever row is shown.
            SetPriceByContract(m_ContractItemForAdministrator);
        }
        else if (m_CurrentWindowState == UIAcademyWindow.AdministratorWindowState.GoldAdministrator)
        {
            m_DescriptionLabel.text = LocMan.GetStr("office_experts");

            UpdateGoldAdministratorState();
        }
    }

    /// <summary>
    /// Looks up the current row's administrator in both maps. A missing contract clears
    /// m_SelectedContract, which keeps the start button from acting.
    /// </summary>
    private void UpdateGoldAdministratorState()
    {
        if (m_CurrentIndex >= 0)
        {
            // m_CurrentIndex is only ever set to a value below the list count, so this lookup
            // stays in range.
            int adminId = m_AdminItemsForDisplay[m_CurrentIndex].m_ItemId;

            if (m_AdministratorsToGoldAdministrator.ContainsKey(adminId))
            {
                m_AdminImage.TextureId = m_AdministratorsToGoldAdministrator[adminId];

            }
            else
            {
                m_AdminImage.TextureId = SILHOUETTE_TEXTURE_ID;
            }

            if (m_AdministratorsToContracts.ContainsKey(adminId))
            {
                m_ResourceItem.gameObject.SetActive(true);
                SetPriceByContract(m_AdministratorsToContracts[adminId]);
            }
            else
            {
                m_SelectedContract = null;
                m_ResourceItem.gameObject.SetActive(false);
            }
        }
        else
        {
            m_AdminImage.TextureId = SILHOUETTE_TEXTURE_ID;
            m_ResourceItem.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Turns a contract into the single price icon and stores it as m_SelectedContract. The price
    /// comes from a Contract built over this quarter's data. Real money wins over game money, which
    /// wins over the first resource item, e.g. real 0 and game 500 shows silver 500.
    /// </summary>
    private void SetPriceByContract(ContractItem contract)
    {
        if (contract != null)
        {
            m_ResourceItem.gameObject.SetActive(true);
            m_SelectedContract = contract;
            ContractData d = new ContractData(QuarterLogic, contract);
            var c = new Contract(d);
            var pay = c.GetStartPrice();
            if (pay.m_RealMoney > 0)
            {
                m_ResourceItem.Init(UIResourceItem.GOLD, pay.m_RealMoney, true);
            }
            else if (pay.m_GameMoney > 0)
            {
                m_ResourceItem.Init(UIResourceItem.SILVER, pay.m_GameMoney, true);
            }
            else
            {
                // With no money in the price, the first entry whose item is a ResourceItem is
                // shown; if none is, the icon is hidden.
                ItemPrice price = null;
                foreach (var r in pay.m_Items)
                {
                    var i = PrefabData<ItemManager>.Instance.GetItem(r.m_ItemId);
                    if (i != null && i is ResourceItem)
                    {
                        price = r;
                        break;
                    }
                }

                if (price != null)
                {
                    m_ResourceItem.Init(price.m_ItemId, price.m_Amount, true);
                }
                else
                {
                    Debug.LogError("Cannot find any resource in contract start price");
                    m_ResourceItem.gameObject.SetActive(false);
                }
            }

        }
        else
        {
            Debug.LogError("Cannot find any contract item in quarter");
            m_SelectedContract = null;
            m_ResourceItem.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Context is cast with as, so anything but a BaseQuarterLogic gives null and the caption line
    /// throws. Contracts and both maps must be built before the rows, and the rows before Refresh.
    /// </summary>
    protected override void OnOpened(object context)
    {
        QuarterLogic = context as BaseQuarterLogic;
        m_CloseButton.OnButtonClick += OnCloseButtonClicked;
        m_StartButton.OnButtonClick += OnStartButtonClick;
        m_WindowCaption.SetText(LocMan.GetStr(QuarterLogic.m_item.m_itemNameKey));

        // Contracts

        var contracts = PrefabData<ItemManager>.Instance.GetItems<ContractItem>(QuarterLogic.m_item.m_contracts).ToArray();
        // Contracts are told apart only by m_itemLevel: level 1 for normal mode, level 2 for gold
        // mode.
        m_ContractItemForAdministrator = contracts.FirstOrDefault(x => x.m_itemLevel == 1);
        m_ContractItemForGoldAdministrator = contracts.Where(x => x.m_itemLevel == 2).ToList();

        // Admins
        var administratorData = new Dictionary<int, int>();

        // For each level-2 contract, only the first start-price entry that is an AdministratorItem
        // counts; the break stops the scan there.
        foreach (var contract in m_ContractItemForGoldAdministrator)
        {
            var price = contract.GetStartPrice();

            ItemPrice gold = null;
            if (contract.m_rewardItems != null && contract.m_rewardItems.Length > 0)
            {
                // Contracts without rewards still map to their administrator but give no gold
                // image, so the silhouette stays.
                gold = contract.m_rewardItems[0];
            }

            foreach (var p in price.m_Items)
            {
                var item = PrefabData<ItemManager>.Instance.GetItem(p.m_ItemId);
                if (item != null && item is AdministratorItem)
                {
                    if (!administratorData.ContainsKey(p.m_ItemId))
                    {
                        administratorData.Add(p.m_ItemId, p.m_Amount);
                    }

                    if (!m_AdministratorsToContracts.ContainsKey(p.m_ItemId))
                    {
                        m_AdministratorsToContracts.Add(p.m_ItemId, contract);
                    }

                    if (!m_AdministratorsToGoldAdministrator.ContainsKey(p.m_ItemId) && gold != null)
                    {
                        m_AdministratorsToGoldAdministrator.Add(p.m_ItemId, gold.m_ItemId);
                    }

                    break;
                }
            }
        }

        // Candidate administrators are those with a zero m_ResorePercent, ordered by m_sortIndex;
        // this order sets the page order.
        var items = PrefabData<ItemManager>.Instance.GetItems<AdministratorItem>(true).Where(a => a.m_ResorePercent == 0).OrderBy(a => a.m_sortIndex).ToArray();

        foreach (var slot in items)
        {
            AdministratorItem adminItem = slot;
            var s = InventoryManager.Instance.GetSlot(adminItem.m_itemId);
            // Only administrators held in inventory get a row.
            if (s.Amount > 0)
            {
                ItemPrice itemPrice = new ItemPrice(s.ItemId, s.Amount);
                m_AdminItemsForDisplay.Add(itemPrice);
            }
        }

        for (int i = 0; i < m_AdminItemsForDisplay.Count; i++)
        {
            ItemPrice itemPrice = m_AdminItemsForDisplay[i];

            // Each row is a prefab instance under the grid, e.g. row 3 for id 1207 is named
            // "03_1207"; the two-digit index keeps name order equal to index order.
            UIAcademyAdminItem item = Tools.Instantiate(m_AdminItemPrefab, m_AdminItemsPanel.gameObject).GetComponent<UIAcademyAdminItem>();
            // Administrators in no gold contract get a required amount of 0.
            if (!administratorData.ContainsKey(itemPrice.m_ItemId))
            {
                item.Init(itemPrice.m_ItemId, itemPrice.m_Amount, 0);
            }
            else
            {
                item.Init(itemPrice.m_ItemId, itemPrice.m_Amount, administratorData[itemPrice.m_ItemId]);
            }

            item.gameObject.name = i.ToString("D2") + "_" + itemPrice.m_ItemId;
            m_AdminItems.Add(item);
        }

        if (m_ScrollUpButton != null)
        {
            m_ScrollUpButton.OnButtonClick += OnScrollUpButtonClicked;
        }

        if (m_ScrollDownButton != null)
        {
            m_ScrollDownButton.OnButtonClick += OnScrollDownButtonClicked;
        }

        if (m_DraggablePanel != null)
        {
            // For quarter level L above 1 the panel starts at page 0 and scrolls forward L-1
            // pages, e.g. level 3 scrolls two.
            if (QuarterLogic.m_item.m_itemLevel > 1)
            {
                m_DraggablePanel.MoveToPage(0);
                m_DraggablePanel.ScrollPage(QuarterLogic.m_item.m_itemLevel - 1);
            }
        }

        // Refresh runs before the checkbox handlers are attached, so the first view uses the
        // default normal mode.
        Refresh();

        m_AdministratorsCheckBox.OnCheckboxClick += OnAdministratorsCheckboxClick;
        m_GoldAdministratorsCheckBox.OnCheckboxClick += OnGoldAdministratorsCheckboxClick;
    }

    /// <summary>
    /// Only the checked event acts; unchecking is ignored because checking the other box sets the
    /// mode.
    /// </summary>
    private void OnGoldAdministratorsCheckboxClick(UICheckbox arg1, bool state)
    {
        if (state)
        {
            m_CurrentWindowState = AdministratorWindowState.GoldAdministrator;
            Refresh();
        }
    }

    private void OnAdministratorsCheckboxClick(UICheckbox arg1, bool state)
    {
        if (state)
        {
            m_CurrentWindowState = AdministratorWindowState.Administrator;
            Refresh();
        }
    }


    /// <summary>
    /// Needs a valid row and a selected contract. The price is taken from the contract item itself,
    /// and CheckWithdraw is given a callback that re-runs this handler.
    /// </summary>
    private void OnStartButtonClick(UIBaseControl obj)
    {
        if (m_CurrentIndex >= 0 && m_CurrentIndex < m_AdminItemsForDisplay.Count && m_SelectedContract != null)
        {
            var price = m_SelectedContract.GetStartPrice();
            if (Tools.CheckWithdraw(price, "shop_purpose_create_contract", QuarterLogic.m_item.m_itemNameKey, () => { OnStartButtonClick(obj); }, null, null))
            {
                Tools.Withdraw(price, GameTransactionContextType.quarter, QuarterLogic.m_item.m_itemId);
                ItemDrop drop = null;

                // Normal mode also takes one unit of the chosen administrator. It then drops one
                // administrator picked at random from the zero-m_ResorePercent ones with a
                // different id.
                if (m_CurrentWindowState == AdministratorWindowState.Administrator)
                {
                    InventorySlot slot = InventoryManager.Instance.GetSlot(m_AdminItemsForDisplay[m_CurrentIndex].m_ItemId);
                    var r = new Drameren.Pay();
                    r.m_Items = new List<ItemPrice>();
                    ((List<ItemPrice>)r.m_Items).Add(new ItemPrice(slot.ItemId, 1));
                    Tools.Withdraw(r, GameTransactionContextType.quarter, QuarterLogic.m_item.m_itemId);

                    var etems = PrefabData<ItemManager>.Instance.GetItems<AdministratorItem>(true).Where(a => a.m_ResorePercent == 0 && a.m_itemId != m_AdminItemsForDisplay[m_CurrentIndex].m_ItemId).ToArray();
                    // Random.Range with ints excludes the upper bound, so every entry of etems can
                    // be picked.
                    var columnItem = etems[Random.Range(0, etems.Length)];

                    drop = new ItemDrop(1, columnItem.m_itemId, false, GameTransactionContextType.quarter, QuarterLogic.m_item.m_itemId);
                }

                // Gold mode drops the contract's first reward with its amount; with no reward
                // nothing is dropped.
                if (m_CurrentWindowState == AdministratorWindowState.GoldAdministrator)
                {
                    ItemPrice price2 = m_SelectedContract.m_rewardItems.FirstOrDefault();
                    if (price2 != null)
                    {
                        drop = new ItemDrop(price2.m_Amount, price2.m_ItemId, false, GameTransactionContextType.quarter, QuarterLogic.m_item.m_itemId);
                    }
                }

                if (drop != null)
                {
                    drop.Collect();
                    // The start button's position is moved from this window's camera into the
                    // top-layer camera so the fly animation starts at the button.
                    Vector3 flyFromPosition = Tools.ConvertFromOneCameraToAnother(WindowCamera, GUIManager.Instance.m_TopLayerCamera, m_StartButton.transform.position);
                    UiUtility.ShowFlyAnimationForDrop(flyFromPosition, drop);
                }

                SoundManager.Instance.PlaySound("sfx_023");
                Close();
            }
            else
            {
                var lack = Tools.GetWithdrawLack(price);
                if (lack.m_Items.Count() > 1)
                {
                    return;
                }

                ItemPrice price2 = lack.m_Items.FirstOrDefault();
                if (price2 == null)
                {
                    return;
                }
                var i = PrefabData<ItemManager>.Instance.GetItem(price2.m_ItemId);
                if (i != null && i is ResourceItem)
                {
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Removes the button handlers added in OnOpened; the scroll buttons are checked for null as on
    /// subscribe.
    /// </summary>
    protected override void OnClosed()
    {
        m_CloseButton.OnButtonClick -= OnCloseButtonClicked;
        m_StartButton.OnButtonClick -= OnStartButtonClick;

        if (m_ScrollUpButton != null)
        {
            m_ScrollUpButton.OnButtonClick -= OnScrollUpButtonClicked;
        }

        if (m_ScrollDownButton != null)
        {
            m_ScrollDownButton.OnButtonClick -= OnScrollDownButtonClicked;
        }
    }

    protected override void OnFocused()
    {
    }

    private void OnCloseButtonClicked(UIBaseControl obj)
    {
        Close();
    }

    private void OnScrollDownButtonClicked(UIBaseControl sender)
    {
        m_DraggablePanel.ScrollPage(1);
    }

    private void OnScrollUpButtonClicked(UIBaseControl sender)
    {
        m_DraggablePanel.ScrollPage(-1);
    }

    protected override void PlaySoundOnOpen()
    {
        SoundManager.Instance.PlaySound("sfx_018");
    }

    /// <summary>
    /// ID 0 selects normal mode and ID 1 gold mode, setting both checkboxes to match. If both are
    /// present, the gold branch runs last and wins.
    /// </summary>
    public void ShowOfficeGuide(int[] IDs)
    {
        if (IDs.Contains(0))
        {
            m_GoldAdministratorsCheckBox.isChecked = false;
            m_AdministratorsCheckBox.isChecked = true;

            m_CurrentWindowState = AdministratorWindowState.Administrator;
            Refresh();
        }

        if (IDs.Contains(1))
        {
            m_GoldAdministratorsCheckBox.isChecked = true;
            m_AdministratorsCheckBox.isChecked = false;

            m_CurrentWindowState = AdministratorWindowState.GoldAdministrator;
            Refresh();
        }
    }
}
