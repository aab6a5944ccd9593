/*
 * Shows a map building's exchange offer: what it costs, what it pays and how long it runs.
 * OnOpened takes the MapBuildingLogic context and hooks the start, close and upgrade buttons and
 * the building's state event. It then fills the view through InitRewardInfo, which builds a
 * Contract only to read its figures. Pressing start builds the same contract again, withdraws its
 * start price and starts it on the logic. Any state change away from Working closes the window,
 * and OnClosed removes every handler added in OnOpened.
 */
using System.Linq;
using LorvoRiaUtils.Enumerations;
using Drameren;
using UnityEngine;

public class UIMapBuildingExchangeWindow : UIBaseWindow, ITestScriptEntity
{
    [SerializeField]
    private UIBaseButton m_CloseButton;

    [SerializeField]
    private UIWindowCaption m_WindowCaption;

    [SerializeField]
    private UIBaseButton m_StartButton;

    [SerializeField]
    private UIResourceItem m_ExchangeFromItem;

    [SerializeField]
    private UIResourceItem m_ExchangeToItem;

    [SerializeField]
    private UIBaseImage m_Image;

    [SerializeField]
    private UITimer m_Timer;

    [SerializeField]
    private UIBaseButton m_UpgradeButton;

    [SerializeField]
    private UISprite m_UpgradeButtonSprite;

    public MapBuildingLogic Logic { get; private set; }

    protected override void OnOpened(object context)
    {
        Logic = context as MapBuildingLogic;
        m_StartButton.OnButtonClick += OnStartButtonClick;
        m_CloseButton.OnButtonClick += OnCloseButtonPressed;
        m_UpgradeButton.OnButtonClick += OnUpgradeButtonClick;

        m_Image.TextureId = Logic.ItemData.m_itemId;
        m_WindowCaption.SetText(LocMan.GetStr(Logic.ItemData.m_itemNameKey));
        // The upgrade button is visible only when a next building level exists.
        if (Logic != null && Logic.NextItemData != null)
        {
            m_UpgradeButton.gameObject.SetActive(true);
        }
        else
        {
            m_UpgradeButton.gameObject.SetActive(false);
        }
        // OnClosed removes this subscription, so the building logic stops calling into a closed
        // window.
        Logic.OnStateChange += OnStateChange;
        InitRewardInfo();
    }

    private void OnStateChange(MapBuildingLogic arg1, MapBuildingState arg2)
    {
        // Any state other than Working closes the window, including the change caused by
        // StartContract.
        if (Logic.State != MapBuildingState.Working)
        {
            Close();
        }
    }

    private void OnUpgradeButtonClick(UIBaseControl obj)
    {
        if (Logic.State == MapBuildingState.Working && Logic.NextItemData != null)
        {
            WindowsManager.Instance.OpenWindow("UIMapBuildingUpgradeWindow", Logic);
        }
    }

    private void InitRewardInfo()
    {
        // This Contract is only read for prices, reward and duration; it is never started.
        var contractData = new ContractData(Logic, Logic.ContractItem);
        var contract = new Contract(contractData);
        Pay startPrice = contract.GetStartPrice();
        Pay fixedReward = contract.GetFixedReward();
        // Only one reward kind is shown, picked in the order silver, gold, experience, first item.
        // For example, a reward of 50 silver plus 10 experience displays just 50 silver. If every
        // field is zero and there are no items, m_ExchangeToItem is not initialised here.
        if (fixedReward.m_GameMoney != 0)
        {
            m_ExchangeToItem.Init(UIResourceItem.SILVER, fixedReward.m_GameMoney);
        }
        else if (fixedReward.m_RealMoney != 0)
        {
            m_ExchangeToItem.Init(UIResourceItem.GOLD, fixedReward.m_RealMoney);
        }
        else if (fixedReward.m_Experience != 0)
        {
            m_ExchangeToItem.Init(UIResourceItem.EXPERIENCE, fixedReward.m_Experience);
        }
        else if (fixedReward.m_Items.Any())
        {
            ItemPrice item = fixedReward.m_Items.FirstOrDefault();
            if (item != null)
            {
                m_ExchangeToItem.Init(item.m_ItemId, item.m_Amount);
            }
        }
        if (m_Timer != null)
        {
            m_Timer.UpdateTime(contract.Duration);
            // The highlight is on only when the result duration factor is below 1.0; a factor of
            // exactly 1.0 leaves it off.
            m_Timer.UpdateHighlight(contract.Factors.GetResultDurationFactor() < 1.0f);
        }
        // The cost side uses the same priority but has no experience case.
        if (startPrice.m_GameMoney != 0)
        {
            m_ExchangeFromItem.Init(UIResourceItem.SILVER, startPrice.m_GameMoney);
        }
        else if (startPrice.m_RealMoney != 0)
        {
            m_ExchangeFromItem.Init(UIResourceItem.GOLD, startPrice.m_RealMoney);
        }
        else if (startPrice.m_Items.Any())
        {
            ItemPrice item = startPrice.m_Items.FirstOrDefault();
            if (item != null)
            {
                m_ExchangeFromItem.Init(item.m_ItemId, item.m_Amount);
            }
        }
    }

    protected override void PlaySoundOnOpen()
    {
        SoundManager.Instance.PlaySound("sfx_016");
    }

    protected override void OnClosed()
    {
        Logic.OnStateChange -= OnStateChange;
        m_StartButton.OnButtonClick -= OnStartButtonClick;
        m_CloseButton.OnButtonClick -= OnCloseButtonPressed;
        m_UpgradeButton.OnButtonClick -= OnUpgradeButtonClick;
    }

    private void OnCloseButtonPressed(UIBaseControl obj)
    {
        Close();
    }

    private void OnStartButtonClick(UIBaseControl obj)
    {
        var contractData = new ContractData(Logic, Logic.ContractItem);
        var contract = new Contract(contractData);
        Pay startPrice = contract.GetStartPrice();
        // CheckWithdraw also receives a callback that re-enters this handler with a null control,
        // which the handler never reads. StartContract and Close run only when the check returns
        // true.
        if (Tools.CheckWithdraw(startPrice, "shop_purpose_build", Logic.ItemData.m_itemNameKey, () => OnStartButtonClick(null)))
        {
            Logic.StartContract();
            Close();
        }
    }

    public bool CallEvent(ComponentId componentIdentifier, UIEventId eventIdentifier, int itemId)
    {
        if (componentIdentifier == ComponentId.ButtonExchange)
        {
            // Test scripts press the start button by sending it the event's string value as a
            // Unity message. Returning true means the component id was handled.
            m_StartButton.SendMessage(eventIdentifier.GetStringValue());
            return true;
        }

        return false;
    }
}
