/*
 * Shows a popup for a single air transport quarter, taken from the AirQuarterLogic passed as the
 * open context. If that quarter is not in the Working state, the popup closes as soon as it opens.
 * Otherwise it fills in the level, the caption and the slot bonus of the next upgrade, and hooks
 * up its three buttons and the quarter's upgrade-start event; OnClosed removes those same
 * handlers. The start button hands the same quarter on to the transport window, and the upgrade
 * button first runs several checks before it opens the upgrade window.
 */
using System;
using System.Linq;
using LorvoRiaUtils.Enumerations;
using UnityEngine;
using Drameren;


public class UIAirTransportQuarterWindow : UIBaseWindow, IDefaultButtonContainer, ITestScriptEntity
{
    [SerializeField] private UIBaseButton m_CloseButton;
    [SerializeField] private UIWindowCaption m_WindowCaption;
    [SerializeField] private UILabel m_LevelLabel;
    [SerializeField] private UIBaseButton m_UpgradeButton;
    [SerializeField] private UIBaseButton m_StartButton;

    [SerializeField] private UIUpgradePanelBigResourceItem m_BonusView;

    public UIBaseButton DefaultButton
    {
        // The start button is the default button, so it also acts as the target for the guide
        // methods below.
        get { return m_StartButton; }
    }

    public AirQuarterLogic QuarterLogic { get; private set; }

    protected override void OnOpened(object context)
    {
        QuarterLogic = context as AirQuarterLogic;
        // This returns before any handler is added, so a non-working quarter gets no
        // subscriptions.
        if (QuarterLogic.State != QuarterState.Working)
        {
            Close();
            return;
        }
        QuarterLogic.OnStartUpgrading += OnStartUpgrading;

        if (!QuarterLogic.HasUpgrade)
        {
            m_UpgradeButton.gameObject.SetActive(false);
        }


        m_UpgradeButton.OnButtonClick += OnUpgradeButton;
        m_StartButton.OnButtonClick += OnStartButtonClick;
        m_CloseButton.OnButtonClick += OnCloseButtonPressed;

        m_LevelLabel.text = LocMan.GetStrFormat("basic_level", QuarterLogic.m_item.m_itemLevel);

        m_WindowCaption.SetText(LocMan.GetStr(QuarterLogic.m_item.m_itemNameKey));

        m_BonusView.ResourceNameLabel.text = LocMan.GetStr("air_caption");
        m_BonusView.ResourceIcon.TextureId = 900018;
        // The bonus is the number of slots the next level adds. For example, 3 slots now and 5 at
        // the next level shows 2. At the top level the label shows "max" instead.
        m_BonusView.ResourceLabel.text = QuarterLogic.HasUpgrade
            ? LocMan.GetStrFormat("transport_quarter_bonus_amount", QuarterLogic.m_itemNextUpgrade.m_TransportSlotAmount - QuarterLogic.m_item.m_TransportSlotAmount)
            : "max";
    }

    protected override void PlaySoundOnOpen()
    {
        SoundManager.Instance.PlaySound("sfx_016");
    }

    protected override void OnClosed()
    {
        m_UpgradeButton.OnButtonClick -= OnUpgradeButton;
        m_StartButton.OnButtonClick -= OnStartButtonClick;
        m_CloseButton.OnButtonClick -= OnCloseButtonPressed;
        QuarterLogic.OnStartUpgrading -= OnStartUpgrading;
    }

    /// <summary>
    /// Closes the popup when the quarter starts upgrading, whatever caused the upgrade to start.
    /// </summary>
    void OnStartUpgrading()
    {
        Close();
    }

    void OnCloseButtonPressed(UIBaseControl obj)
    {
        Close();
    }

    void OnStartButtonClick(UIBaseControl obj)
    {
        // Closes this popup first, then opens the transport window with the same quarter as its
        // context.
        Close();
        WindowsManager.Instance.OpenWindow("UIAirTransportWindow", QuarterLogic, true);
    }

    void OnUpgradeButton(UIBaseControl button)
    {
        // The guide pointer is hidden before the checks run, so it goes away even when the upgrade
        // is refused.
        GUIManager.Instance.m_Pointer.HidePointer(this);

        if (!Tools.CheckAdministrationLevelForQuarterUpgrade(QuarterLogic))
            return;

        // An upgrade is blocked while any air contract is in a state other than Idle or Closed.
        if (ContractManager.Instance.AirContracts.Any(c => (c.State != ContractState.Idle && c.State != ContractState.Closed)))
        {
            UiUtility.ShowMessageLocalized("cannot_upgrade_quarter_contract_started");
            return;
        }

        if (!QuarterLogic.HasUpgrade)
        {
            UiUtility.ShowMessageLocalized("max_level_reached");
            return;
        }

        WindowsManager.Instance.OpenWindow("UIQuarterUpgradeWindow", QuarterLogic, false);
    }

    #region ITestScriptEntity Members

    public void ShowContractGuide(HighlightContractInWindowData highlightData)
    {
        BaseGuide target = m_StartButton.GetComponent<BaseGuide>();
        target.ShowGuide();
    }

    public void ShowContractGuide(int[] IDs)
    {
        BaseGuide target = m_StartButton.GetComponent<BaseGuide>();
        target.ShowGuide();
    }

    public void ShowUpgradeGuidePointerIDs(int[] IDs)
    {
        // If this quarter is not in the list of IDs, the pending action queue is cancelled instead
        // of showing the pointer.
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
        GUIManager.Instance.m_Pointer.ShowPointer(m_UpgradeButton.transform, Vector3.zero, m_WindowCamera.GetComponent<Camera>(), this, 5.0f);
    }

    public bool CallEvent(ComponentId componentIdentifier, UIEventId eventIdentifier, int itemId)
    {
        // Forwards the event, by its string value, to the matching button. It returns true when
        // one of the two button ids was handled and false for any other component.
        if (componentIdentifier == ComponentId.ButtonExecuteContract)
        {
            m_StartButton.SendMessage(eventIdentifier.GetStringValue());
            return true;
        }

        if (componentIdentifier == ComponentId.ButtonUpgrade)
        {
            m_UpgradeButton.SendMessage(eventIdentifier.GetStringValue());
            return true;
        }

        return false;
    }
    #endregion
}
