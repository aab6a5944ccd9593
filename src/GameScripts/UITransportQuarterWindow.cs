/*
 * Window for a train station or seaport quarter, passed in as the context, showing its level, the
 * transport-slot bonus of the next upgrade and an upgrade button. It stays open only while the
 * quarter is Working or NeedClick. OnOpened, OnFocused and the quarter's OnStartUpgrading event
 * all recheck this through Refresh and close otherwise. The upgrade button opens the quarter
 * upgrade window after an administration-level check and a max-level check. A guide pointer can be
 * shown on that button and is hidden after five seconds. OnClosed removes the event handlers that
 * OnOpened added.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LorvoRiaUtils.Enumerations;
using UnityEngine;
using Drameren;

public class UITransportQuarterWindow : UIBaseWindow, ITestScriptEntity
{
    const int CONTRACTS_COUNT_MAX = 4;

    [SerializeField] private UIWindowCaption m_WindowTitleLabel;
    [SerializeField] private UIBaseButton m_CloseButton;
    [SerializeField] private UIBaseButton m_UpgradeButton;
    [SerializeField] private GameObject m_TrainstationGroup;
    [SerializeField] private GameObject m_SeaportGroup;

    [SerializeField] private UILabel m_QuarterLevelCaption;

    [SerializeField] private UILabel m_WindowCaption;

    [SerializeField] UIUpgradePanelBigResourceItem m_BonusView;

    [SerializeField] UILabel m_OnNextLevelLabel;

    BaseQuarterLogic Quarter { get; set; }

    protected override void OnOpened(object context)
    {
        Quarter = context as BaseQuarterLogic;

        // A quarter in any other state closes the window at once, but the setup below still runs.
        if (Quarter != null && Quarter.State != QuarterState.Working && Quarter.State != QuarterState.NeedClick)
        {
            Close();
        }

        m_CloseButton.OnButtonClick += OnCloseButtonClicked;
        m_UpgradeButton.OnButtonClick += OnUpgradeButtonClicked;

        // Each upgrade start rechecks the state through Refresh; OnClosed removes this handler.
        Quarter.OnStartUpgrading+=Refresh;

        m_UpgradeButton.GetComponentInChildren<UISlicedSprite>().spriteName = Quarter.HasUpgrade ? "green_button" : "grey_button";
        // With no upgrade the button is hidden, so its grey sprite is not seen.
        m_UpgradeButton.gameObject.SetActive(Quarter.HasUpgrade);
        m_OnNextLevelLabel.text = Quarter.HasUpgrade ? LocMan.GetStr("on_next_level_caption") : LocMan.GetStr("max_level_reached");
        
        m_WindowTitleLabel.text = LocMan.GetStr(Quarter.m_item.m_itemNameKey);

        m_QuarterLevelCaption.text = LocMan.GetStrFormat("basic_level", Quarter.m_item.m_itemLevel);

        // One group is shown for each of the two transport types; any other type leaves both
        // hidden.
        m_TrainstationGroup.SetActive(Quarter.m_item.m_type == QuarterItem.QuarterType.TransportTrain);
        m_SeaportGroup.SetActive(Quarter.m_item.m_type == QuarterItem.QuarterType.TransportWater);

        switch (Quarter.m_item.m_type)
        {
            case QuarterItem.QuarterType.TransportWater:
                m_WindowCaption.text = LocMan.GetStr("transport_quarter_ships_caption");

                m_BonusView.ResourceNameLabel.text = LocMan.GetStr("ships_caption");
                m_BonusView.ResourceIcon.TextureId = 900017;
                // The bonus is the slot difference between levels, e.g. 6 slots at the next level
                // minus 4 now shows 2.
                m_BonusView.ResourceLabel.text = Quarter.HasUpgrade
                    ? LocMan.GetStrFormat("transport_quarter_bonus_amount", Quarter.m_itemNextUpgrade.m_TransportSlotAmount - Quarter.m_item.m_TransportSlotAmount)
                    : LocMan.GetStr("ransport_quarter_bonus_max");

                break;
            case QuarterItem.QuarterType.TransportTrain:
                m_WindowCaption.text = LocMan.GetStr("transport_quarter_trains_caption");

                m_BonusView.ResourceNameLabel.text = LocMan.GetStr("trains_caption");
                m_BonusView.ResourceIcon.TextureId = 900016;
                m_BonusView.ResourceLabel.text = Quarter.HasUpgrade ? LocMan.GetStrFormat("transport_quarter_bonus_amount", Quarter.m_itemNextUpgrade.m_TransportSlotAmount - Quarter.m_item.m_TransportSlotAmount ) : LocMan.GetStr("ransport_quarter_bonus_max");

                break;
        }
    }
    
    /// <summary>
    /// An ID list that lacks this quarter, including an empty one, cancels the action queue instead
    /// of showing the pointer.
    /// </summary>
    public void ShowUpgradeGuidePointerIDs(int[] IDs)
    {
        if (IDs.Contains(Quarter.ID))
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
        // The coroutine hides the pointer after five seconds; pressing upgrade or closing the
        // window hides it sooner.
        GUIManager.Instance.m_Pointer.ShowPointer(m_UpgradeButton.transform, Vector3.zero, m_WindowCamera.GetComponent<Camera>(), this, 5.0f);
        StartCoroutine(WaitToHideGuidePointer());
    }

    IEnumerator WaitToHideGuidePointer()
    {
        yield return new WaitForSeconds(5f);
        GUIManager.Instance.m_Pointer.HidePointer(this);
    }
    
    protected override void OnClosed()
    {
        if (Quarter != null)
        {
            Quarter.OnStartUpgrading -= Refresh;
        }
        m_CloseButton.OnButtonClick -= OnCloseButtonClicked;
        m_UpgradeButton.OnButtonClick -= OnUpgradeButtonClicked;
        // Hides the pointer here too, since the five-second coroutine may not have run yet.
        GUIManager.Instance.m_Pointer.HidePointer(this);
    }

    protected override void OnFocused()
    {
        Refresh();
    }

    void Refresh()
    {
        if (Quarter.State != QuarterState.Working && Quarter.State != QuarterState.NeedClick)
        {
            Close();
        }
    }

    void OnCloseButtonClicked(UIBaseControl obj)
    {
        Close();
    }

    void OnUpgradeButtonClicked(UIBaseControl obj)
    {
        GUIManager.Instance.m_Pointer.HidePointer(this);
        UpgradeQuarter();
    }

    void UpgradeQuarter()
    {
        // The administration check runs before the max-level check, so it can stop the upgrade
        // first.
        if (!Tools.CheckAdministrationLevelForQuarterUpgrade(Quarter))
            return;

        if (Quarter.m_itemNextUpgrade == null)
        {
            UiUtility.ShowMessageLocalized("max_level_reached");
            return;
        }

        // The quarter itself becomes the upgrade window's context.
        WindowsManager.Instance.OpenWindow("UIQuarterUpgradeWindow", Quarter, false);
    }

    protected override void PlaySoundOnOpen()
    {
        // Seaport quarters play one sound and every other type plays another; with no quarter
        // nothing plays.
        if (Quarter != null)
        {
            if(Quarter.m_item.m_type == QuarterItem.QuarterType.TransportWater)
                SoundManager.Instance.PlaySound("sfx_017");
            else
                SoundManager.Instance.PlaySound("sfx_015");
        }
    }

    #region ITestScriptEntity Members

    public bool CallEvent(ComponentId componentIdentifier, UIEventId eventIdentifier, int itemId)
    {
        // Only the upgrade button is exposed to test scripts.
        if (componentIdentifier == ComponentId.ButtonUpgrade)
        {
            m_UpgradeButton.SendMessage(eventIdentifier.GetStringValue());
            return true;
        }
        return false;
    }

    #endregion
}
