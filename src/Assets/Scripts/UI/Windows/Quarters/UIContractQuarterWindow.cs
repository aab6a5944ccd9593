/*
 * Window for a working city quarter: it shows the quarter's name, level and resource icon, and up
 * to four contracts. From it the player can start a contract or open the quarter upgrade. OnOpened
 * takes the quarter logic from the context and attaches button and contract panel handlers, and
 * OnClosed removes the same handlers. Focusing the window only marks a refresh, which LateUpdate
 * performs; the refresh closes the window once the quarter is no longer working. Guide calls store
 * a contract to highlight, which the next contract refresh scrolls to and shows once. CallEvent
 * lets test scripts press start or upgrade buttons.
 */
using LorvoRiaUtils.Enumerations;
using Assets.Scripts.Engine;
using Assets.Scripts.Events;
using Assets.Scripts.Generated.UI;
using Drameren;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class UIContractQuarterWindow : UIBaseWindow, ITestScriptEntity
{
    /// <summary>
    /// Only this many of the quarter's contracts become panels, taken in the order the item manager
    /// returns them.
    /// </summary>
    private const int CONTRACTS_COUNT_MAX = 4;

    [SerializeField]
    private UILabel m_NameLabel;
    [SerializeField]
    private UILabel m_DescriptionLabel;
    [SerializeField]
    private UILabel m_LevelLabel;
    [SerializeField]
    private UIBaseButton m_UpgradeButton;
    [SerializeField]
    private UIBaseButton m_CloseButton;

    [SerializeField]
    private UIBaseButton m_ScrollLeftButton;

    [SerializeField]
    private UIBaseButton m_ScrollRightButton;

    [SerializeField]
    private UIContractPanel m_ContractPanel;
    [SerializeField]
    private UIBaseImage m_ResourceImage;
    /// <summary>
    /// Maps quarter item ids to the sound played on open; ids missing from the map use the default
    /// sound.
    /// </summary>
    private Dictionary<int,string> m_QuarterToSound;

    [SerializeField]
    private UIDraggablePanel m_DraggablePanel;

    public BaseQuarterLogic QuarterLogic { get; private set; }

    public UIContractPanel ContractPanel {
        get { return m_ContractPanel; }
    }

    public UIContractQuarterWindow()
    {
        m_QuarterToSound = new Dictionary<int, string>()
        {
            {58,"sfx_020"},
            {101,"sfx_020"},
            {106,"sfx_020"},
            {107,"sfx_020"},
        };
    }
    protected override void OnOpened(object context)
    {
        QuarterLogic = context as BaseQuarterLogic;
        m_UpgradeButton.OnButtonClick += OnUpgradeButtonClicked;
        m_CloseButton.OnButtonClick += OnCloseButtonClicked;
        m_ContractPanel.OnStartContract += OnStartContractButtonClicked;
        if (m_ScrollLeftButton != null)
        {
            m_ScrollLeftButton.OnButtonClick += OnScrollLeftButtonClicked;
        }
        if (m_ScrollRightButton != null)
        {
            m_ScrollRightButton.OnButtonClick += OnScrollRightButtonClicked;
        }
    }

    /// <summary>
    /// Waits 0.3 seconds, then moves to the first page and scrolls by target pages, so target is
    /// counted from page 0 whatever page was showing before.
    /// </summary>
    private IEnumerator ScrollTo(int target)
    {
        yield return new WaitForSeconds(0.3f);
        if(m_DraggablePanel!=null)
        {
            m_DraggablePanel.MoveToPage(0);
            m_DraggablePanel.ScrollPage(target);
        }
    }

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

    /// <summary>
    /// m_PendingRefresh carries a refresh request from OnFocused to LateUpdate. m_HighlightQuarter
    /// holds a contract item id chosen by ShowContractGuide (0 means none), and m_MoveToHighlight
    /// holds that contract's index in the quarter's contract list.
    /// </summary>
    bool m_PendingRefresh = false;
    int m_HighlightQuarter = 0;
    int m_MoveToHighlight = 0;
    
    protected override void OnFocused()
    {
        m_PendingRefresh = true;
    }

    /// <summary>
    /// A quarter that has left the Working state closes the window instead of being redrawn.
    /// </summary>
    private void Refresh()
    {
        if (QuarterLogic.State == QuarterState.Working)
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
        m_NameLabel.text = LocMan.GetStr(QuarterLogic.m_item.m_itemNameKey);
        m_DescriptionLabel.text = LocMan.GetStr(QuarterLogic.m_item.m_itemDescriptionKey);
        m_LevelLabel.text = LocMan.GetStrFormat("quarter_level_label", QuarterLogic.m_item.m_itemLevel);
        var firstContractItem = PrefabData<ItemManager>.Instance.GetItems<ContractItem>(QuarterLogic.m_item.m_contracts).FirstOrDefault();

        if(firstContractItem != null)
        {
            m_ResourceImage.TextureId = firstContractItem.m_itemId;
        }
        else
        {
            m_ResourceImage.TextureId = (int)UiTextureId.None;
        }

        // The upgrade button is shown only when the quarter has a next upgrade item.
        m_UpgradeButton.gameObject.SetActive(QuarterLogic.m_itemNextUpgrade != null);
    }

    private void RefreshContracts()
    {
        var panelDataList = new List<UIContractPanelItemData>();

        var items = PrefabData<ItemManager>.Instance.GetItems<ContractItem>(QuarterLogic.m_item.m_contracts).Take<ContractItem>(CONTRACTS_COUNT_MAX);
        foreach (var contractItem in items)
        {
            var pandelData = new UIContractPanelItemData();

            var contractData = new ContractData(QuarterLogic, contractItem);
            pandelData.Contract = new Contract(contractData);

            // A contract above the quarter's level gets the required-level text; contracts at or
            // below it leave DisabledText unset.
            if (contractItem.m_itemLevel > QuarterLogic.m_item.m_itemLevel)
            {
                pandelData.DisabledText = LocMan.GetStrFormat("quarter_req_level", contractItem.m_itemLevel);
            }

            panelDataList.Add(pandelData);
        }

        m_ContractPanel.Init(panelDataList,null,true);
        if (m_DraggablePanel != null)
        {
            base.StopCoroutine("ScrollTo");
            // A pending highlight scrolls to its contract's index. Otherwise a quarter of level 2
            // or more scrolls to level minus 1, so level 3 scrolls to page 2, and level 1 does not
            // scroll.
            if (m_HighlightQuarter != 0)
            {
                base.StartCoroutine(ScrollTo(m_MoveToHighlight));
            }
            else if (QuarterLogic.m_item.m_itemLevel>1)
            {
                base.StartCoroutine(ScrollTo(QuarterLogic.m_item.m_itemLevel - 1));
            }
        }
        // The highlight is used up here and reset to 0, so it applies to one refresh only.
        if(m_HighlightQuarter!=0)
        {
            m_ContractPanel.ShowContractGuide(m_HighlightQuarter);
            m_HighlightQuarter = 0;
            m_MoveToHighlight = 0;
        }
    }

    private void OnStartContractButtonClicked(Contract contract)
    {
        var startPrice = contract.GetStartPrice();

        // The check is given a callback that re-enters this handler with the same contract.
        if (Tools.CheckWithdraw(contract.GetStartPrice(), "shop_purpose_create_contract", contract.ItemData.m_itemNameKey, () => this.OnStartContractButtonClicked(contract)))
        {

            // Purchased real money is read before and after the withdraw. The absolute difference
            // is reported with the start, for example 3 when it goes from 10 to 7.
            var purchasedMoneyReal = PlayerProfileManager.Instance.PurchasedMoneyReal;

            Tools.Withdraw(startPrice, GameTransactionContextType.contract, contract.ItemData.m_itemId);
            StatisticsManager.Instance.ReportContractStart(contract.ItemData.m_itemId, startPrice, Mathf.Abs(PlayerProfileManager.Instance.PurchasedMoneyReal - purchasedMoneyReal));
            // The contract is registered before it executes, and the window closes only after
            // both.
            ContractManager.Instance.RegisterContract(contract);
            contract.Execute();
            Close();
        }
    }

    private void OnUpgradeButtonClicked(UIBaseControl button)
    {
        // Checks run in order: max level first, then a contract already registered under this
        // quarter's id, then the administration level check. Only passing all three opens the
        // upgrade window. This window's guide pointer is hidden whatever the outcome.
        if (!QuarterLogic.HasUpgrade)
        {
            UiUtility.ShowMessage(LocMan.GetStr("cannot_upgrade_quarter_max_level"));
        }
        else if (ContractManager.Instance.GetContract(QuarterLogic.m_id) != null)
        {
            UiUtility.ShowMessage(LocMan.GetStr("cannot_upgrade_quarter_contract_started"));
        }
        else if (Tools.CheckAdministrationLevelForQuarterUpgrade(QuarterLogic))
        {
            WindowsManager.Instance.OpenWindow(UiWindowTypeEnum.UIQuarterUpgradeWindow, QuarterLogic, false);
        }

        GUIManager.Instance.m_Pointer.HidePointer(this);
    }

    private void OnCloseButtonClicked(UIBaseControl obj)
    {
        // Closing with the button also cancels any queued guide actions.
        ActionQueue.CancelActionQueue();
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
    protected override void PlaySoundOnOpen()
    {
        if (QuarterLogic != null && m_QuarterToSound.ContainsKey(QuarterLogic.m_item.m_itemId))
        {
            SoundManager.Instance.PlaySound(m_QuarterToSound[QuarterLogic.m_item.m_itemId]);
        }
        else
        {
            SoundManager.Instance.PlaySound("sfx_018");
        }
    }

    /// <summary>
    /// Cancels the action queue and returns whenever nothing can be highlighted: no data, a city
    /// list without this quarter's city (an empty list matches any city), no matching contract ids,
    /// or no contract selected. Otherwise it only stores the highlight for the next contract
    /// refresh.
    /// </summary>
    private void ShowContractGuide(HighlightContractInWindowData highlightData)
    {
        if(highlightData == null)
        {
            ActionQueue.CancelActionQueue();
            return;
        }

        else if (highlightData.m_CityIds.Count > 0 && !highlightData.m_CityIds.Contains(QuarterLogic.CityScreenLogic.CityItemId))
        {
            ActionQueue.CancelActionQueue();
            return;
        }

        List<int> contractIds = new List<int>();
        if(highlightData.m_ContractItemIds.Count>0)
        {
            // Only listed ids that belong to this quarter are kept, in the order highlightData
            // lists them.
            foreach (int id in highlightData.m_ContractItemIds)
            {
                if(QuarterLogic.m_item.m_contracts.Contains(id))
                {
                    contractIds.Add(id);
                }
            }
        }
        else
        {
            //У контрактов не задан список id. Поэтому перебираем все id
            contractIds.AddRange(QuarterLogic.m_item.m_contracts);
        }

        if(contractIds.Count == 0)
        {
            //Подходящих контрактов не нашлось. Отменяем гайд.
            ActionQueue.CancelActionQueue();
            return;
        }

        var itemToHighlight = Tools.SelectContractIdByFromContractsIdList(contractIds, QuarterLogic.m_item.m_itemLevel, highlightData.m_HighlightHighestLevelContract);
        if(itemToHighlight != null)
        {
            // For example, with contracts {a, b, c} and b selected, m_HighlightQuarter becomes b's
            // id and m_MoveToHighlight becomes 1.
            for(int i=0;i<QuarterLogic.m_item.m_contracts.Length;i++)
            {
                if(QuarterLogic.m_item.m_contracts[i]==itemToHighlight.m_itemId)
                {
                    m_HighlightQuarter = QuarterLogic.m_item.m_contracts[i];
                    m_MoveToHighlight = i;
                    break;
                }
            }
        }
        else
        {
            //Контракта не найдено. Чтобы избежать накопления гайд пойнтеров, отменяем оставшиеся действия гайда
            ActionQueue.CancelActionQueue();
            return;
        }
    }

    /// <summary>
    /// Shows the upgrade pointer only when this quarter's ID is in the list; otherwise it cancels
    /// the queued guide actions.
    /// </summary>
    public void ShowUpgradeGuidePointerIDs(int[] IDs)
    {
        if (IDs.Contains(QuarterLogic.ID))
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
        // The pointer is anchored to the upgrade button, uses the window camera and is owned by
        // this window, which is what lets HidePointer(this) in the upgrade click remove it.
        GUIManager.Instance.m_Pointer.ShowPointer(m_UpgradeButton.transform, Vector3.zero, m_WindowCamera.GetComponent<Camera>(), this, 5f);
    }

    /// <summary>
    /// Returns whether the event was delivered. A contract start is looked up among the active
    /// contract panels by item id. The object test on contractbutton returns false for a missing or
    /// destroyed panel. The upgrade button always accepts the event.
    /// </summary>
    public bool CallEvent(ComponentId componentIdentifier, UIEventId eventIdentifier, int itemId)
    {
        switch (componentIdentifier)
        {
            case ComponentId.ButtonExecuteContract:
                var contractbutton = ContractPanel.m_contractPanelActive.FirstOrDefault(a => a.Contract.ItemData.m_itemId == itemId);
                if (contractbutton)
                {
                    contractbutton.DefaultButton.SendMessage(eventIdentifier.GetStringValue());
                    return true;
                }
                else
                {
                    return false;
                }
            case ComponentId.ButtonUpgrade:
                m_UpgradeButton.SendMessage(eventIdentifier.GetStringValue());
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Refresh runs at most once per frame, however many times the window was focused during it.
    /// </summary>
    void LateUpdate()
    {
        // Дергание окна при переходе на следующую ступень улучшения
        if (m_PendingRefresh)
        {
            m_PendingRefresh = false;
            Refresh();
        }
    }
}
