/*
 * Window for starting construction of a map building. It is opened with a MapBuildingLogic as
 * context and shows the building's image, name, price and build time; its start button charges the
 * price and starts building. Button handlers are subscribed in OnOpened and removed in OnClosed.
 * ShowBuildGuide and CallEvent let guides and test scripts drive the start button.
 */
using UI.Common;
using UnityEngine;
using System.Linq;
using Drameren;
using Device;
using LorvoRiaUtils.Enumerations;

public class UIMapBuildingBuildWindow : UIBaseWindow, ITestScriptEntity
{
    [SerializeField]
    private UIBaseButton m_CloseButton;

    [SerializeField]
    private UIBaseButton m_CloseBackground;

    [SerializeField]
    private UIWindowCaption m_WindowCaption;

    [SerializeField]
    private UIBaseButton m_StartButton;

    [SerializeField]
    private UIResourceList m_PayResourceList;

    [SerializeField]
    private UILabel m_TimeLabel;

    [SerializeField]
    private UIBaseImage m_Image;

    public MapBuildingLogic Logic { get; private set; }

    protected override void OnOpened(object context)
    {
        // The context must be a MapBuildingLogic; any other object leaves Logic null.
        Logic = context as MapBuildingLogic;

        // A building that is not Idle closes the window right away.
        if (Logic.State != MapBuildingState.Idle)
        {
            Close();
        }
        
        m_StartButton.OnButtonClick += OnStartButtonClick;
        m_CloseButton.OnButtonClick += OnCloseButtonPressed;
        m_CloseBackground.OnButtonClick += OnCloseButtonPressed;

        m_Image.TextureId = Logic.ItemData.m_itemId;

        m_WindowCaption.SetText(LocMan.GetStr(Logic.ItemData.m_itemNameKey));

        InitStartBuildInfo();
    }

    private void InitStartBuildInfo()
    {
        var price = Logic.ItemData.GetPrice();

        m_PayResourceList.Init(price);

        // m_deliveryTime is read as seconds.
        m_TimeLabel.text = Tools.GetHHMMSStime(System.TimeSpan.FromSeconds(Logic.ItemData.m_deliveryTime));
    }

    protected override void PlaySoundOnOpen()
    {
        SoundManager.Instance.PlaySound("sfx_016");
    }

    protected override void OnClosed()
    {
        m_StartButton.OnButtonClick -= OnStartButtonClick;
        m_CloseButton.OnButtonClick -= OnCloseButtonPressed;
        m_CloseBackground.OnButtonClick -= OnCloseButtonPressed;
    }

    private void OnCloseButtonPressed(UIBaseControl obj)
    {
        // Closing through either the button or the background also cancels the pending action
        // queue.
        ActionQueue.CancelActionQueue();
        Close();
    }

    private void OnStartButtonClick(UIBaseControl obj)
    {
        var price = Logic.ItemData.GetPrice();

        // Building starts and the window closes only when CheckWithdraw returns true. The callback
        // re-enters this handler with a null control, which is never read, to repeat the same
        // check.
        if (Tools.CheckWithdraw(price, "shop_purpose_build", Logic.ItemData.m_itemNameKey, () => OnStartButtonClick(null)))
        {
            Logic.StartBuilding();
            Close();
        }
    }

    public void ShowBuildGuide(int[] SendedIDs)
    {
        // Shows the guide when any sent id matches an upgrade item id of this building, e.g. [5,
        // 9] against upgrades [9]; otherwise cancels the action queue.
        if (System.Linq.Enumerable.Any(SendedIDs, x => System.Linq.Enumerable.Any(Logic.UpgradesItemData, y => y.m_itemId == x)))
        {
            var buildButton = m_StartButton.GetComponent<BaseGuide>();
            if (buildButton != null)
            {
                buildButton.ShowGuide();
            }
        }
        else
        {
            ActionQueue.CancelActionQueue();
            return;
        }
    }

    #region ITestScriptEntity
    /// <summary>
    /// Handles only ComponentId.ButtonBuild, by sending the event's string value as a message to
    /// the start button.
    /// </summary>
    public bool CallEvent(ComponentId componentIdentifier, UIEventId eventIdentifier, int itemId)
    {
        if (componentIdentifier == ComponentId.ButtonBuild)
        {
            m_StartButton.SendMessage(eventIdentifier.GetStringValue());
            return true;
        }
        return false;
    }
    #endregion
}
