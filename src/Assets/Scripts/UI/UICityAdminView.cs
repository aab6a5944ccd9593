/*
 * Shows the administration quarter's city level, tax amount and tax countdown, and adds an upgrade
 * section while an upgrade is possible. OnOpened closes the window at once if the quarter is
 * already upgrading; otherwise it subscribes to the logic's events and the buttons, then calls
 * Refresh. The upgrade button opens the upgrade window after a reputation check, and this window
 * closes when the logic starts upgrading. Guide scripts use ShowUpgradeGuidePointerIDs, and test
 * scripts use CallEvent.
 */
using UIEnums;
using System;
using System.Linq;
using LorvoRiaUtils.Enumerations;
using Drameren;
using UnityEngine;


public class UICityAdminView : UIBaseWindow, IDefaultButtonContainer, ITestScriptEntity
{
    /// <summary>
    /// Set from the context in OnOpened; every handler here reads it.
    /// </summary>
    public AdministrationQuarterLogic m_adminLogic;

    [SerializeField]
    private UILabel m_cityLevelLabel;
    [SerializeField]
    private UILabel m_NextLevelLabel;
    [SerializeField]
    private UILabel m_cityRepAwardLabel;
    [SerializeField]
    private UILabel m_cityTaxAmount;
    [SerializeField]
    private UILabel m_cityTaxTimeLeft;
    [SerializeField]
    private GameObject m_cityTaxTimeBlock;
    [SerializeField]
    private UIBaseButton m_closeButton;
    [SerializeField]
    private UIBaseButton m_upgradeButton;
    [SerializeField]
    private GameObject m_UpgradeContent;
    [SerializeField]
    private Transform m_BaseWidget;
    /// <summary>
    /// Y scale of the base widget without the upgrade section.
    /// </summary>
    [SerializeField]
    private float m_WindowBaseHeight = 620f;
    /// <summary>
    /// Added to the base height while the upgrade section shows, e.g. 620 + 434 gives 1054.
    /// </summary>
    [SerializeField]
    private float m_WindowUpgradeContentHeight = 434f;

    public UIBaseButton DefaultButton
    {
        get { return m_upgradeButton; }
    }

    protected override void PlaySoundOnOpen()
    {
        SoundManager.Instance.PlaySound("sfx_014");
    }

    /// <summary>
    /// A direct cast, so a context of another type throws. Closing before subscribing leaves no
    /// handlers attached for an upgrading quarter.
    /// </summary>
    protected override void OnOpened(object context)
    {
        if (context != null)
        {
            m_adminLogic = (AdministrationQuarterLogic)context;
            if (m_adminLogic.State == QuarterState.Upgrading)
            {
                Close();
                return;
            }
            m_adminLogic.OnStartUpgrading += OnStartUpgrading;
            m_adminLogic.OnUpdateUpgradingProgress += OnUpdateUpgradingProgress;

            m_closeButton.OnButtonClick += OnButtonCloseClick;
            m_upgradeButton.OnButtonClick += OnButtonUpgradeClick;

            m_adminLogic.OnUpdateTaxRemainingTime += OnUpdateTaxRemainingTime;

            Refresh();
        }
    }

    /// <summary>
    /// m_level is shown one-based, e.g. 0 shows level 1 and next level 2. The tax countdown shows
    /// only while the tax amount is above zero. The award counts building zones whose item level is
    /// one above this quarter's.
    /// </summary>
    private void Refresh()
    {
        m_cityLevelLabel.text = LocMan.GetStrFormat("city_level", m_adminLogic.CityScreenLogic.m_level + 1);
        m_cityTaxAmount.text = m_adminLogic.GetTaxSilverAmount().ToString();
        m_cityTaxTimeBlock.SetActive((m_adminLogic.GetTaxSilverAmount() > 0));
     
        // The upgrade section needs a working quarter and a next upgrade item.
        var upgrading = m_adminLogic.State == QuarterState.Working && m_adminLogic.m_itemNextUpgrade != null;

        m_UpgradeContent.SetActive(upgrading);
        if (upgrading)
        {
            var scale = m_BaseWidget.localScale;
            scale.y = m_WindowBaseHeight + m_WindowUpgradeContentHeight;
            m_BaseWidget.localScale = scale;

            m_NextLevelLabel.text = LocMan.GetStrFormat("upgrading_label", m_adminLogic.CityScreenLogic.m_level + 2);
            m_cityRepAwardLabel.text = LocMan.GetStrFormat("admin_quarter_next_level_award",
                m_adminLogic.CityScreenLogic.BuildingZones.Count(bz => bz.m_item.m_itemLevel == m_adminLogic.m_item.m_itemLevel + 1));
        }
        else
        {
            var scale = m_BaseWidget.localScale;
            scale.y = m_WindowBaseHeight;
            m_BaseWidget.localScale = scale;
        }
    }

    private void OnButtonCloseClick(object data)
    {
        Close();
    }

    /// <summary>
    /// The guide pointer is hidden before upgrading so it does not stay over the button.
    /// </summary>
    private void OnButtonUpgradeClick(object data)
    {
        GUIManager.Instance.m_Pointer.HidePointer(this);
        StartUpgrade();
    }

    /// <summary>
    /// Once upgrading starts this view is closed, matching OnOpened's refusal to show during an
    /// upgrade.
    /// </summary>
    private void OnStartUpgrading()
    {
        Close();
    }

    private void OnUpdateUpgradingProgress()
    {
        Refresh();
    }

    /// <summary>
    /// Remaining tax time, in seconds as given by the logic, formatted as hours, minutes and
    /// seconds.
    /// </summary>
    private void OnUpdateTaxRemainingTime(float remainingTime)
    {
        m_cityTaxTimeLeft.text = Tools.GetHHMMSStime(remainingTime);
    }

    /// <summary>
    /// Detaches every handler attached in OnOpened and hides any guide pointer tied to this window.
    /// </summary>
    protected override void OnClosed()
    {
        GUIManager.Instance.m_Pointer.HidePointer(this);
        m_adminLogic.OnStartUpgrading -= OnStartUpgrading;
        m_adminLogic.OnUpdateUpgradingProgress -= OnUpdateUpgradingProgress;
        m_adminLogic.OnUpdateTaxRemainingTime -= OnUpdateTaxRemainingTime;

        m_closeButton.OnButtonClick -= OnButtonCloseClick;
        m_upgradeButton.OnButtonClick -= OnButtonUpgradeClick;
    }

    /// <summary>
    /// At max level this shows a message; otherwise the upgrade window opens only if
    /// CheckReputation passes.
    /// </summary>
    private void StartUpgrade()
    {
        if (m_adminLogic != null)
        {
            if (m_adminLogic.m_itemNextUpgrade != null)
            {
                if (m_adminLogic.CheckReputation())
                {
                    WindowsManager.Instance.OpenWindow("UIQuarterUpgradeWindow", m_adminLogic, false, false);
                }
            }
            else
            {
                UiUtility.ShowMessageLocalized("max_level_reached");
            }
        }
    }

    /// <summary>
    /// Speeds up building only when CheckSpeedUp passes, then closes the window.
    /// </summary>
    private void SpeedUpUpgrade()
    {
        if (m_adminLogic != null)
        {
            if (m_adminLogic.CheckSpeedUp())
            {
                m_adminLogic.SpeedUpBuilding();
                Close();
            }
        }
    }

    /// <summary>
    /// The pointer shows only if this quarter's ID is listed; otherwise the guide action queue is
    /// cancelled.
    /// </summary>
    public void ShowUpgradeGuidePointerIDs(int[] IDs)
    {
        if (IDs.Contains(m_adminLogic.ID))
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
        // Points at the upgrade button with no offset, placed through this window's camera.
        GUIManager.Instance.m_Pointer.ShowPointer(m_upgradeButton.transform, Vector3.zero, m_WindowCamera.GetComponent<Camera>(), this, 5);
    }

    /// <summary>
    /// Only the upgrade button is scriptable; the event id's string value is sent to it as a Unity
    /// message name, and other components return false.
    /// </summary>
    public bool CallEvent(ComponentId componentIdentifier, UIEventId eventIdentifier, int itemId)
    {
        switch (componentIdentifier)
        {
            case ComponentId.ButtonUpgrade:
                m_upgradeButton.SendMessage(eventIdentifier.GetStringValue());
                return true;

            default:
                return false;
        }
    }
}
