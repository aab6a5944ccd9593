/*
 * Congratulates the player on an engine modification and offers to share it when sharing is on.
 * OnOpened reads the engine and modification from ContextData, then fills the caption, message,
 * rating and both images. It places the action row by whether app sharing is enabled and
 * subscribes to FacebookManager's player-sharing change event. RefreshActionButton picks the
 * action caption from both sharing flags and runs again on each change event. The action button
 * shares a story built from the engine item when player sharing is on, and closes the window in
 * every case.
 */
using System;
using UnityEngine;

public class UINewModificationWindow : UIBaseWindow
{
    /// <summary>
    /// Context for OnOpened; IsValid checks only m_EngineItem.
    /// </summary>
    public class ContextData : WindowContext
    {
        public TransportItem m_EngineItem;

        public EngineModificationItem m_ModificationItem;

        public override bool IsValid()
        {
            return !(this.m_EngineItem == null);
        }
    }

    /// <summary>
    /// Two positions for the action row, both at y -336: _1 is centered at x 0 and _2 is shifted 70
    /// to the right. _2 is used when app sharing is enabled.
    /// </summary>
    private static readonly Vector3 ACTION_CONTENT_POSITON_1 = new Vector3(0f, -336f);

    private static readonly Vector3 ACTION_CONTENT_POSITON_2 = new Vector3(70f, -336f);

    [SerializeField]
    private UIWindowCaption m_WindowCaption;

    [SerializeField]
    private UILabel m_MessageLabel;

    [SerializeField]
    private UIEngineWindowRating m_Rating;

    [SerializeField]
    private UIBaseImage m_ModificationImage;

    [SerializeField]
    private UIBaseImage m_EngineImage;

    [SerializeField]
    private Transform m_ActionContent;

    [SerializeField]
    private UIBaseButton m_ActionButton;

    [SerializeField]
    private UIBaseButton m_CloseButton;

    /// <summary>
    /// Read-only wrappers over the serialized references; OnOpened reads the widgets through them.
    /// </summary>
    public UIWindowCaption WindowCaption
    {
        get
        {
            return this.m_WindowCaption;
        }
    }

    public UILabel MessageLabel
    {
        get
        {
            return this.m_MessageLabel;
        }
    }

    public UIEngineWindowRating Rating
    {
        get
        {
            return this.m_Rating;
        }
    }

    public UIBaseImage ModificationImage
    {
        get
        {
            return this.m_ModificationImage;
        }
    }

    public UIBaseImage EngineImage
    {
        get
        {
            return this.m_EngineImage;
        }
    }

    public Transform ActionContent
    {
        get
        {
            return this.m_ActionContent;
        }
    }

    public UIBaseButton ActionButton
    {
        get
        {
            return this.m_ActionButton;
        }
    }

    public UIBaseButton CloseButton
    {
        get
        {
            return this.m_CloseButton;
        }
    }

    public TransportItem EngineItem
    {
        get;
        private set;
    }

    public EngineModificationItem ModificationItem
    {
        get;
        private set;
    }

    protected override void OnOpened(object contextObject)
    {
        base.OnOpened(contextObject);
        // The as-cast yields null for any other context type, and the reads below would then
        // throw, so callers must pass ContextData.
        UINewModificationWindow.ContextData contextData = contextObject as UINewModificationWindow.ContextData;
        this.EngineItem = contextData.m_EngineItem;
        this.ModificationItem = contextData.m_ModificationItem;
        this.WindowCaption.text = LocMan.GetStr("congratulation_title");
        this.MessageLabel.text = LocMan.GetStrFormat("top_upraded_congrats_desc", new object[]
        {
            LocMan.GetStr(this.ModificationItem.m_itemNameKey),
            LocMan.GetStr(this.EngineItem.m_itemNameKey)
        });
        // Passes the number of modification IDs as both of the first two arguments; the third is
        // true only for a gold inventory back.
        this.Rating.SetValue(this.EngineItem.m_ModificationItemIds.Length, this.EngineItem.m_ModificationItemIds.Length, this.EngineItem.m_InventoryBack == ItemInventoryBack.Gold);
        this.ModificationImage.TextureId = this.ModificationItem.m_itemId;
        this.EngineImage.TextureId = this.EngineItem.m_itemId;
        this.RefreshActionButton();
        // Placement depends only on app sharing and is set once per open; later sharing changes
        // update only the caption.
        if (FacebookManager.Instance.AppSharingEnabled)
        {
            this.ActionContent.localPosition = UINewModificationWindow.ACTION_CONTENT_POSITON_2;
        }
        else
        {
            this.ActionContent.localPosition = UINewModificationWindow.ACTION_CONTENT_POSITON_1;
        }
        // OnClosed removes this handler, checking the manager for null first.
        FacebookManager.Instance.PlayerSharingEnabledChangeEvent += new Action<bool>(this.OnSharingChange);
        this.ActionButton.OnButtonClick += new Action<UIBaseControl>(this.OnActionButtonClicked);
        this.CloseButton.OnButtonClick += new Action<UIBaseControl>(this.OnCloseButtonClicked);
    }

    protected override void OnClosed()
    {
        base.OnClosed();
        FacebookManager facebookManager = FacebookManager.Instance;
        if (facebookManager != null)
        {
            facebookManager.PlayerSharingEnabledChangeEvent -= new Action<bool>(this.OnSharingChange);
        }
    }

    private void OnSharingChange(bool sharingEnabled)
    {
        this.RefreshActionButton();
    }

    private void OnCloseButtonClicked(UIBaseControl sender)
    {
        this.Close();
    }

    private void OnActionButtonClicked(UIBaseControl sender)
    {
        // Only player sharing is checked here; the window closes whether or not a story was
        // shared.
        if (FacebookManager.Instance.PlayerSharingEnabled)
        {
            FacebookGraphStory story = FacebookGraphStoryBuilder.BuildInstallEngineModification(this.EngineItem);
            FacebookManager.Instance.ShareGraphStory(story, true);
        }
        this.Close();
    }

    /// <summary>
    /// The caption reads share only when both app and player sharing are enabled, and close
    /// otherwise.
    /// </summary>
    private void RefreshActionButton()
    {
        if (FacebookManager.Instance.AppSharingEnabled && FacebookManager.Instance.PlayerSharingEnabled)
        {
            this.ActionButton.Caption = LocMan.GetStr("share_label");
        }
        else
        {
            this.ActionButton.Caption = LocMan.GetStr("button_close");
        }
    }
}
