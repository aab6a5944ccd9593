/*
 * Shows what a map quarter's first contract requires and starts it on request. OnOpened takes a
 * MapQuarterLogic context, adds one panel per start item, loads the first reward's texture, sets
 * localized captions and shows the contract duration. Each time the window regains focus, it
 * closes itself unless the quarter is still in the Working state. The start button builds a
 * Contract from the quarter and contract data, pays its start price, then registers and executes
 * it. CallEvent lets scripted tests press that button.
 */
using LorvoRiaUtils.Enumerations;
using Drameren;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UICollectionTransportWindow : UIBaseWindow, ITestScriptEntity
{
    public MapQuarterLogic QuarterLogic { get; private set; }

    [SerializeField]
    private UIBaseButton m_CloseButton;

    [SerializeField]
    private UIBaseButton m_StartButton;

    [SerializeField]
    private UILabel m_WindowCaption;

    [SerializeField]
    private UILabel m_WindowLabel;

    [SerializeField]
    private UILabel m_WindowText;

    [SerializeField]
    private UILabel m_ButtonText;

    [SerializeField]
    private UITimer m_Timer;

    [SerializeField]
    private UIGridPlus m_Grid;

    [SerializeField]
    private UITexturePlus m_Texture;

    public ContractItem m_Contract { get; private set; }

    /// <summary>
    /// Handlers are attached once in Awake rather than per opening, so they stay for the
    /// component's lifetime.
    /// </summary>
    private void Awake()
    {
        this.m_CloseButton.OnButtonClick += this.OnCloseButtonClick;
        this.m_StartButton.OnButtonClick += this.OnStartButtonClick;
    }

    protected override void OnFocused()
    {
        this.Refresh();
    }

    private void Refresh()
    {
        if (this.QuarterLogic.State != MapQuarterState.Working)
        {
            this.Close();
        }
    }

    protected override void OnOpened(object context)
    {
        this.QuarterLogic = context as MapQuarterLogic;

        // Only the first contract listed on the quarter's item is used, so that array must not be
        // empty.
        m_Contract = PrefabData<ItemManager>.Instance.GetItem(this.QuarterLogic.ItemData.m_contracts[0]) as ContractItem;

        foreach (var item in m_Contract.m_startItems)
        {
            CreateLargeItemPanel(item.m_ItemId, item.m_Amount);
        }
        if (m_Contract.m_rewardItems.Length > 0)
        {
            // The texture path uses the zero-padded item id; for example, id 42 gives
            // Textures/Dynamic/000042.
            m_Texture.TextureName = "Textures/Dynamic/" + m_Contract.m_rewardItems[0].m_ItemId.ToString("D6");
        }

        this.m_WindowText.text = LocMan.GetStr("airship_hangar_window_details_needed");
        this.m_WindowCaption.text = LocMan.GetStr("item_name_3162");
        this.m_WindowLabel.text = LocMan.GetStr("airship_hangar_window_time_needed");
        this.m_ButtonText.text = LocMan.GetStr("airship_hangar_window_start");
        this.m_Timer.UpdateTime(m_Contract.m_duration);
    }

    private void CreateLargeItemPanel(int ItemID, int Amount, bool hideAmount = true)
    {
        string ResourcePath = "prefabs/GUI/Windows/GridItems/UILargeItemPanel";
        var prefabTmp = DynamicContentProvider.Load(ResourcePath) as GameObject;
        GameObject newpanel = Instantiate(prefabTmp) as GameObject;
        newpanel.transform.parent = this.m_Grid.gameObject.transform;
        newpanel.transform.localPosition = Vector3.zero;
        // The grid is repositioned after every added panel so the layout stays current as items
        // arrive.
        m_Grid.Reposition();

        UILargeItemPanel panelscript = newpanel.GetComponent<UILargeItemPanel>();
        panelscript.Init(ItemID, Amount, true);
        // Clicking a requirement closes all windows and guides the player to that item.
        panelscript.OnButtonClick += OnPanelButtonClick;
    }

    private void OnPanelButtonClick(int ItemID)
    {
        WindowsManager.Instance.CloseAllWindows();
        Guide.FindItem(ItemID);
    }

    private void OnStartButtonClick(UIBaseControl obj)
    {
        var data = new ContractData(QuarterLogic, m_Contract);
        var contract = new Contract(data);

        this.StartContract(contract);
    }

    /// <summary>
    /// CheckWithdraw is given a callback that re-enters StartContract with the same contract. On
    /// success, the real-money balance is sampled before and after the withdrawal so the report can
    /// include how much of the price came from it; a drop from 10 to 7 reports 3. The contract is
    /// then registered and executed, and the window closes.
    /// </summary>
    private void StartContract(Contract contract)
    {
        var price = contract.GetStartPrice();
        if (Tools.CheckWithdraw(
            contract.GetStartPrice(),
            "shop_purpose_create_contract",
            contract.ItemData.m_itemNameKey,
            () => StartContract(contract)
            ))
        {
            var oldPurch = PlayerProfileManager.Instance.PurchasedMoneyReal;
            Tools.Withdraw(price, GameTransactionContextType.contract,  contract.ItemData.m_itemId);

            StatisticsManager.Instance.ReportContractStart(contract.ItemData.m_itemId, price, Mathf.Abs(PlayerProfileManager.Instance.PurchasedMoneyReal - oldPurch));
            
            ContractManager.Instance.RegisterContract(contract);
            contract.Execute();
            this.Close();
        }
    }

    /// <summary>
    /// Cancels the action queue when there is no highlight data or none of its contract ids belong
    /// to this quarter. Otherwise it shows the guide on the start button, if one is attached.
    /// </summary>
    private void ShowContractGuide(HighlightContractInWindowData highlightData)
    {
        if (highlightData == null)
        {
            ActionQueue.CancelActionQueue();
            return;
        }

        List<Int32> contractItemHighlighted = new List<Int32>();
        if (highlightData.m_ContractItemIds.Count > 0)
        {
            foreach (var item in highlightData.m_ContractItemIds)
            {
                if (this.QuarterLogic.ItemData.m_contracts.Contains(item))
                {
                    contractItemHighlighted.Add(item);
                }
            }
        }

        if (contractItemHighlighted.Count == 0)
        {
            ActionQueue.CancelActionQueue();
            return;
        }

        var guide = this.m_StartButton.GetComponent<BaseGuide>();
        if (guide != null)
        {
            guide.ShowGuide();
        }
    }

    private void OnCloseButtonClick(UIBaseControl obj)
    {
        // Closing by hand also cancels any queued actions.
        ActionQueue.CancelActionQueue();
        this.Close();
    }

    /// <summary>
    /// Test hook that handles only the ButtonExecuteContract component, and only for this window's
    /// contract id, by sending the event's string value as a message to the start button. Anything
    /// else returns false.
    /// </summary>
    public bool CallEvent(ComponentId componentIdentifier, UIEventId eventIdentifier, Int32 itemId)
    {
        var component = componentIdentifier;
        if (component == ComponentId.ButtonExecuteContract)
        {
            if (m_Contract.m_itemId == itemId)
            {
                this.m_StartButton.SendMessage(eventIdentifier.GetStringValue());
                return true;
            }
            else
            {
                return false;
            }
        }

        return false;
    }
}
