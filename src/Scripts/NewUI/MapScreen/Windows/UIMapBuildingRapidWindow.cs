/*
 * Shows a map building while its contract runs: a countdown, the fixed reward or a button that
 * opens the drop list, and an upgrade entry. OnOpened reads the MapBuildingLogic context, hooks
 * the buttons and styles the upgrade button by whether the running contract's start price is
 * empty. Unless no contract is active, it then subscribes to state changes and fills the reward
 * area. Update refreshes the timer every frame from the contract's remaining time, and the window
 * closes itself once the building leaves the Working state.
 */
using System;
using System.Linq;
using Drameren;
using UnityEngine;

public class UIMapBuildingRapidWindow : UIBaseWindow
{
    [SerializeField]
    private UIBaseButton m_CloseButton;

    [SerializeField]
    private UIBaseButton m_CloseBackground;

    [SerializeField]
    private UIWindowCaption m_WindowCaption;

    [SerializeField]
    private UIResourceItem m_Resource;

    [SerializeField]
    private UIBaseButton m_DropItem;

    [SerializeField]
    private UITimer m_Timer;

    [SerializeField]
    private UIBaseImage m_Image;

    [SerializeField]
    private UIBaseButton m_UpgradeButton;

    [SerializeField]
    private UISprite m_UpgradeButtonSprite;

    public MapBuildingLogic Logic { get; private set; }

    protected override void OnOpened(object context)
    {
        Logic = context as MapBuildingLogic;
        m_CloseButton.OnButtonClick += OnCloseButtonPressed;
        m_CloseBackground.OnButtonClick += OnCloseButtonPressed;
        m_DropItem.OnButtonClick += OnDropItemClicked;
        m_Image.TextureId = Logic.ItemData.m_itemId;
        m_UpgradeButton.OnButtonClick += OnUpgradeButtonClick;
        // Without a next level, the upgrade button is hidden and the building image moves to a
        // fixed local position instead.
        if (Logic == null || Logic.NextItemData == null)
        {
            m_UpgradeButton.gameObject.SetActive(false);
            m_Image.transform.localPosition = new Vector3(172.0f, -234.0f, -1.0f);
        }
        if (Logic != null && Logic.NextItemData != null && Logic.ActiveContract != null)
        {
            // The blue sprite marks the case OnUpgradeButtonClick lets through, a contract with an
            // empty start price. A non-empty start price gets the grey sprite.
            if (Logic.ActiveContract.GetStartPrice().IsEmpty())
            {
                m_UpgradeButtonSprite.spriteName = "blue_button";
            }
            else
            {
                m_UpgradeButtonSprite.spriteName = "grey_button";
            }
        }
        m_WindowCaption.SetText(LocMan.GetStr(Logic.ItemData.m_itemNameKey));
        // With no active contract, the window stays open but returns early. The state event is not
        // subscribed and InitContractInfo is not called. Removing the handler in OnClosed still
        // does nothing harmful, since removing an absent delegate from an event has no effect.
        if (Logic.ActiveContract == null)
        {
            Debug.LogError("Cannot init window. Active Contract is null");
            return;
        }
        Logic.OnStateChange += OnStateChange;

        InitContractInfo();
    }

    private void OnStateChange(MapBuildingLogic arg1, MapBuildingState arg2)
    {
        if (Logic.State != MapBuildingState.Working)
        {
            Close();
        }
    }

    private void OnUpgradeButtonClick(UIBaseControl obj)
    {
        if (Logic.State == MapBuildingState.Working && Logic.NextItemData != null)
        {
            if (Logic.ActiveContract != null)
            {
                // A contract with a non-empty start price blocks the upgrade; an info message is
                // shown instead and the upgrade window does not open.
                if (!Logic.ActiveContract.GetStartPrice().IsEmpty())
                {
                    WindowsManager.Instance.OpenWindow("UIInfoWindowEx", new UIInfoWindowEx.ContextData
                    {
                        m_Message = LocMan.GetStr("cannot_upgrade_objects_contract_started")
                    }, true);
                    return;
                }
            }
            WindowsManager.Instance.OpenWindow("UIMapBuildingUpgradeWindow", Logic);
        }
    }

    private void OnDropItemClicked(UIBaseControl obj)
    {
        // Passes the building's ContractItem, which the drop window reads as its context.
        WindowsManager.Instance.OpenWindow("UIMapBuildingDropWindow", Logic.ContractItem);
    }

    private void Update()
    {
        if (Logic != null && Logic.ActiveContract != null)
        {
            // Runs every frame; with no logic or no active contract the timer shows 0.
            m_Timer.UpdateTime(Logic.ActiveContract.RemainingTime);
        }
        else
        {
            m_Timer.UpdateTime(0f);
        }
    }

    private void InitContractInfo()
    {
        if (Logic == null || Logic.ActiveContract == null)
        {
            m_DropItem.gameObject.SetActive(false);
            m_Resource.gameObject.SetActive(false);
            return;
        }

        Pay fixedReward = Logic.ActiveContract.GetFixedReward();
        // An empty fixed reward swaps the single resource item for the drop button, which opens
        // the list of the contract's completion rewards.
        if (fixedReward.IsEmpty())
        {
            m_DropItem.gameObject.SetActive(true);
            m_Resource.gameObject.SetActive(false);
        }
        else
        {
            m_DropItem.gameObject.SetActive(false);
            m_Resource.gameObject.SetActive(true);
            
            // The priority matches the exchange window: silver, then gold, experience, first item.
            // Only the first non-zero kind is shown.
            if (fixedReward.m_GameMoney != 0)
            {
                m_Resource.Init(UIResourceItem.SILVER, fixedReward.m_GameMoney);
            }
            else if (fixedReward.m_RealMoney != 0)
            {
                m_Resource.Init(UIResourceItem.GOLD, fixedReward.m_RealMoney);
            }
            else if (fixedReward.m_Experience != 0)
            {
                m_Resource.Init(UIResourceItem.EXPERIENCE, fixedReward.m_Experience);
            }
            else if (fixedReward.m_Items.Any())
            {
                ItemPrice item = fixedReward.m_Items.FirstOrDefault();
                if (item != null)
                {
                    m_Resource.Init(item.m_ItemId, item.m_Amount);
                }
            }
        }
    }

    protected override void PlaySoundOnOpen()
    {
        SoundManager.Instance.PlaySound("sfx_016");
    }

    protected override void OnClosed()
    {
        m_CloseButton.OnButtonClick -= OnCloseButtonPressed;
        m_CloseBackground.OnButtonClick -= OnCloseButtonPressed;
        m_DropItem.OnButtonClick -= OnDropItemClicked;
        m_UpgradeButton.OnButtonClick -= OnUpgradeButtonClick;
        Logic.OnStateChange -= OnStateChange;
    }

    public void ShowUpgradeGuidePointerIDs(int[] IDs)
    {
        // The guide pointer shows only when this building's item id is in IDs and the upgrade
        // button is visible; otherwise the action queue is cancelled. If the button has no
        // BaseGuide, neither happens.
        if (IDs.Contains(Logic.ItemData.m_itemId) && m_UpgradeButton.gameObject.activeSelf)
        {
            var guide = m_UpgradeButton.GetComponent<BaseGuide>();
            if (guide != null)
            {
                guide.ShowGuide();
            }
        }
        else
        {
            ActionQueue.CancelActionQueue();
        }
    }

    private void OnCloseButtonPressed(UIBaseControl obj)
    {
        Close();
    }
}
