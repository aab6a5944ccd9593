/*
 * Window for a map quarter that is working. OnOpened takes the MapQuarterLogic from the context,
 * subscribes the buttons and contract panel, and draws the name, level, icon and up to four
 * contracts. It also scrolls to the quarter's level page and fills a storage grid. Refresh also
 * runs on focus and closes the window once the quarter is no longer Working. Starting a contract
 * pays its start price, partly from quarter storage when enabled, then registers and executes the
 * contract and closes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LorvoRiaUtils.Enumerations;
using Engine;
using Engine.GUI.Constructor.UI;
using Engine.Test;
using Drameren;
using UnityEngine;

// ReSharper disable once CheckNamespace
public class UIMapQuarterWindow : UIBaseWindow, ITestScriptEntity
{
    /// <summary>
    /// Upper bound on contract entries taken from the quarter's contract list; ids beyond it are
    /// not shown.
    /// </summary>
    private const int CONTRACTS_COUNT_MAX = 4;

    [SerializeField] private UILabel m_NameLabel;
    [SerializeField] private UILabel m_DescriptionLabel;
    [SerializeField] private UILabel m_LevelLabel;
    [SerializeField] private UIBaseButton m_UpgradeButton;
    [SerializeField] private UIBaseButton m_CloseButton;
    [SerializeField] private UIBaseButton m_ScrollLeftButton;
    [SerializeField] private UIBaseButton m_ScrollRightButton;
    [SerializeField] private UIContractPanel m_ContractPanel;
    [SerializeField] private UIBaseImage m_ResourceImage;
    [SerializeField] private UILabel m_StorageLabel;
    [SerializeField] private UIAllignedGridPlus m_StorageGrid;
    [SerializeField] private UIResourceItem m_ResourceItemPrefab;
    [SerializeField] private UIDraggablePanel m_DraggablePanel;

    public MapQuarterLogic QuarterLogic { get; private set; }

    public UIContractPanel ContractPanel
    {
        get { return m_ContractPanel; }
    }

    #region Base Methods Overrides

    protected override void OnOpened(object context)
    {
        // Callers pass a MapQuarterLogic as context; the rest of the method reads QuarterLogic
        // directly.
        QuarterLogic = context as MapQuarterLogic;

        m_UpgradeButton.OnButtonClick += OnUpgradeButtonClicked;
        m_CloseButton.OnButtonClick += OnCloseButtonClicked;
        m_ContractPanel.OnStartContract += OnStartContractButtonClicked;

        // May call Close at once when the quarter is not Working.
        Refresh();

        if (m_ScrollLeftButton != null)
        {
            m_ScrollLeftButton.OnButtonClick += OnScrollLeftButtonClicked;
        }

        if (m_ScrollRightButton != null)
        {
            m_ScrollRightButton.OnButtonClick += OnScrollRightButtonClicked;
        }

        // Resets to page 0, then scrolls forward by level minus one, e.g. level 3 scrolls two
        // pages.
        if (m_DraggablePanel != null && QuarterLogic.ItemData.m_itemLevel > 1)
        {
            m_DraggablePanel.MoveToPage(0);
            m_DraggablePanel.ScrollPage(QuarterLogic.ItemData.m_itemLevel - 1);
        }

        // The storage section is hidden only when the storage is empty and there are no fixed item
        // ids.
        if (QuarterLogic.Storage.IsEmpty() && !QuarterLogic.Storage.FixedItemIds.Any())
        {
            m_StorageLabel.gameObject.SetActive(false);
            m_StorageGrid.gameObject.SetActive(false);
        }
        else
        {
            m_StorageLabel.gameObject.SetActive(true);
            m_StorageGrid.gameObject.SetActive(true);
            // Merges stored items with fixed item ids. A fixed id with nothing stored appears with
            // amount 0, e.g. stored {5:10} with fixed [5,7] gives 5:10 and 7:0.
            Dictionary<int, int> items = new Dictionary<int, int>();
            foreach (var keyValuePair in QuarterLogic.Storage.Items)
            {
                items.Add(keyValuePair.Key, keyValuePair.Value);
            }
            foreach (int fixedItemId in QuarterLogic.Storage.FixedItemIds)
            {
                if (!items.ContainsKey(fixedItemId))
                {
                    items.Add(fixedItemId, 0);
                }
            }

            foreach (var keyValuePair in items)
            {
                AddResourceItemToStorageGrid(keyValuePair.Key, keyValuePair.Value);
            }
            // Asks the grid to lay out the newly added children.
            m_StorageGrid.repositionNow = true;
        }
    }

    /// <summary>
    /// Creates a copy of the prefab, turns off its lack display, parents it under the grid and
    /// activates it.
    /// </summary>
    private void AddResourceItemToStorageGrid(int resourceId, int resourceAmount)
    {
        UIResourceItem newItem = Instantiate(m_ResourceItemPrefab);
        newItem.Init(resourceId, resourceAmount, true);
        newItem.EnableLack = false;
        newItem.transform.parent = m_StorageGrid.transform;
        newItem.gameObject.SetActive(true);
    }

    /// <summary>
    /// Undoes every subscription made in OnOpened, so reopening the window does not attach
    /// duplicate handlers.
    /// </summary>
    protected override void OnClosed()
    {
        m_UpgradeButton.OnButtonClick -= OnUpgradeButtonClicked;
        m_CloseButton.OnButtonClick -= OnCloseButtonClicked;
        m_ContractPanel.OnStartContract -= OnStartContractButtonClicked;
        if (m_ScrollLeftButton != null)
        {
            m_ScrollLeftButton.OnButtonClick -= OnScrollLeftButtonClicked;
        }

        if (m_ScrollRightButton != null)
        {
            m_ScrollRightButton.OnButtonClick -= OnScrollRightButtonClicked;
        }
    }

    protected override void OnFocused()
    {
        Refresh();
    }

    private void Refresh()
    {
        if (QuarterLogic.State == MapQuarterState.Working)
        {
            RefreshCommons();
            RefreshContracts();
        }
        else
        {
            Close();
        }
    }

    private void RefreshCommons()
    {
        m_NameLabel.text = LocMan.GetStr(QuarterLogic.ItemData.m_itemNameKey);
        m_DescriptionLabel.text = LocMan.GetStr(QuarterLogic.ItemData.m_itemDescriptionKey);
        m_LevelLabel.text = LocMan.GetStrFormat("quarter_level_label", QuarterLogic.ItemData.m_itemLevel);

        // The Christmas location uses a fixed texture id. Otherwise the icon is the first reward
        // item of the quarter's first contract, if any.
        if (GameManager.LocationItemId == Location.CHRISTMAS_ITEM_ID)
        {
            m_ResourceImage.TextureId = 990020;
        }
        else if (QuarterLogic.ItemData.m_contracts.Length > 0)
        {
            // Используем иконку первого контракта, как иконка квартала.
            var contractId = QuarterLogic.ItemData.m_contracts[0];
            var contract = PrefabData<ItemManager>.Instance.GetItem(contractId) as ContractItem;
            if (contract != null && contract.m_rewardItems.Length > 0)
            {
                m_ResourceImage.TextureId = contract.m_rewardItems[0].m_ItemId;
            }
        }
    }

    /// <summary>
    /// Builds panel data for at most four contract items. Each gets a fresh Contract from a new
    /// ContractData. If its level is above the quarter's, it also gets a disabled text naming the
    /// required level.
    /// </summary>
    private void RefreshContracts()
    {
        var panelItems = new List<UIContractPanelItemData>();
        foreach (ContractItem contractItem in PrefabData<ItemManager>.Instance.GetItems<ContractItem>(QuarterLogic.ItemData.m_contracts).Take(CONTRACTS_COUNT_MAX))
        {
            var panelItemData = new UIContractPanelItemData();
            var contractData = new ContractData(QuarterLogic, contractItem);
            panelItemData.Contract = new Contract(contractData);
            if (contractItem.m_itemLevel > QuarterLogic.ItemData.m_itemLevel)
            {
                panelItemData.DisabledText = LocMan.GetStrFormat("quarter_req_level", contractItem.m_itemLevel);
            }
            panelItems.Add(panelItemData);
        }

        m_ContractPanel.Init(panelItems, QuarterLogic.Storage, false);
    }

    #endregion

    #region Buttons

    /// <summary>
    /// The player check passes this handler back as the retry callback. The storage share is taken
    /// only when UseStorage is set and only after the check passes. Then the player pays, the start
    /// is reported, and the contract is registered and executed before the window closes.
    /// </summary>
    private void OnStartContractButtonClicked(Contract contract)
    {
        Pay executePay, withdrawPay;
        if (QuarterLogic.UseStorage)
        {
            ContractExecuteUtility.SeparateExecutePay(contract.GetStartPrice(), QuarterLogic.Storage, out executePay, out withdrawPay);
        }
        else
        {
            withdrawPay = contract.GetStartPrice();
            executePay = Pay.Empty;
        }

        if (!Drameren.Tools.CheckWithdraw(withdrawPay, "shop_purpose_create_contract", contract.ItemData.m_itemNameKey,
            () => OnStartContractButtonClicked(contract))) return;

        // если включен сорт-но-сторе , ресуры храниться в выбраном месте
        if (QuarterLogic.UseStorage)
        {
            QuarterLogic.Storage.Withdraw(executePay);
        }

        // 	Только что потрачено сумма пурчисед мани для контракта
        int gameMoneyBefore = PlayerProfileManager.Instance.PurchasedMoneyReal;

        Drameren.Tools.Withdraw(withdrawPay, GameTransactionContextType.contract, contract.ItemData.m_itemId);
        StatisticsManager.Instance.ReportContractStart(contract.ItemData.m_itemId, withdrawPay,
            Mathf.Abs(PlayerProfileManager.Instance.PurchasedMoneyReal - gameMoneyBefore));

        ContractManager.Instance.RegisterContract(contract);
        contract.Execute();
        Close();
    }

    /// <summary>
    /// Refuses with a message when no upgrade exists or a contract is registered under the
    /// quarter's id. The guide pointer is hidden in every case.
    /// </summary>
    private void OnUpgradeButtonClicked(UIBaseControl button)
    {
        string errorMessage = null;
        if (!QuarterLogic.HasUpgrade)
        {
            errorMessage = LocMan.GetStr("cannot_upgrade_quarter_max_level");
        }
        else if (ContractManager.Instance.GetContract(QuarterLogic.Id) != null)
        {
            errorMessage = LocMan.GetStr("cannot_upgrade_quarter_contract_started");
        }

        if (string.IsNullOrEmpty(errorMessage))
        {
            WindowsManager.Instance.OpenWindow("UIMapQuarterUpgradeWindow", QuarterLogic, false, false);
        }
        else
        {
            UiUtility.ShowMessage(errorMessage);
        }

        GUIManager.Instance.m_Pointer.HidePointer(this);
    }

    private void OnCloseButtonClicked(UIBaseControl obj)
    {
        Close();
    }

    private void OnScrollRightButtonClicked(UIBaseControl sender)
    {
        m_DraggablePanel.ScrollPage(1);
    }


    private void OnScrollLeftButtonClicked(UIBaseControl sender)
    {
        m_DraggablePanel.ScrollPage(-1);
    }
    #endregion

    protected override void PlaySoundOnOpen()
    {
        SoundManager.Instance.PlaySound("sfx_014");
    }

    #region UIHightlight methods

    /// <summary>
    /// Waits five end-of-frame yields before using the panel. A null request, no matching contract
    /// ids or no selected contract cancels the action queue. An empty m_ContractItemIds makes every
    /// quarter contract a candidate. The panel scrolls to the selected contract's level page only
    /// while it sits at local origin.
    /// </summary>
    private IEnumerator IShowContractGuide(HighlightContractInWindowData highlightData)
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        if (highlightData == null)
        {
            ActionQueue.CancelActionQueue();
            yield break;
        }

        var highlightContract = new List<int>();
        if (highlightData.m_ContractItemIds.Count > 0)
        {
            foreach (int id in highlightData.m_ContractItemIds)
            {
                if (QuarterLogic.ItemData.m_contracts.Contains(id))
                    highlightContract.Add(id);
            }
        }
        else
        {
            highlightContract.AddRange(QuarterLogic.ItemData.m_contracts);
        }

        if (highlightContract.Count == 0)
        {
            ActionQueue.CancelActionQueue();
            yield break;
        }

        BaseItem higligtContract = Tools.SelectContractIdByFromContractsIdList(highlightContract, QuarterLogic.ItemData.m_itemLevel, highlightData.m_HighlightHighestLevelContract);
        if (higligtContract != null)
        {
            m_ContractPanel.ShowContractGuide(higligtContract.m_itemId);
        }
        else
        {
            ActionQueue.CancelActionQueue();
        }

        if (m_DraggablePanel !=null && m_DraggablePanel.transform.localPosition == Vector3.zero && higligtContract != null)
        {
            m_DraggablePanel.MoveToPage(0);
            m_DraggablePanel.ScrollPage(higligtContract.m_itemLevel - 1);
        }
    }

    private void ShowContractGuide(HighlightContractInWindowData highlightData)
    {
        StartCoroutine(IShowContractGuide(highlightData));
    }

	/// <summary>
	/// Shows the upgrade pointer only when the quarter's ID is in the list; otherwise it cancels
	/// the action queue.
	/// </summary>
	public void ShowUpgradeGuidePointerIDs( int[] IDs )
	{
		if( IDs.Contains(QuarterLogic.ID) )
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
        // Points at the upgrade button using this window's camera, with the pointer tied to this
        // window.
        GUIManager.Instance.m_Pointer.ShowPointer(m_UpgradeButton.transform, Vector3.zero, m_WindowCamera.GetComponent<Camera>(), this, 5f);
    }

    #endregion

    #region ITestScriptEntity implementation

    /// <summary>
    /// Test hook. For execute-contract it finds the first active panel entry whose contract item id
    /// matches and sends the event's string value as a message to its default button. For upgrade
    /// it sends the message to the upgrade button. Any other component id returns false.
    /// </summary>
    public bool CallEvent(ComponentId componentIdentifier, UIEventId eventIdentifier, int itemId)
    {
        switch (componentIdentifier)
        {
            case ComponentId.ButtonExecuteContract:
                var childControl = m_ContractPanel.m_contractPanelActive.FirstOrDefault((a) => a.Contract.ItemData.m_itemId == itemId);
                if (childControl)
                {
                    childControl.DefaultButton.SendMessage(eventIdentifier.GetStringValue());
                    return true;
                }
                return false;
            case ComponentId.ButtonUpgrade:
                m_UpgradeButton.SendMessage(eventIdentifier.GetStringValue());
                return true;
        }
        return false;
    }

    #endregion
}
