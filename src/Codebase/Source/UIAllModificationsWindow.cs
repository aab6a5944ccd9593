/*
 * Congratulates the player on an engine modification and lists every modification level of that
 * engine. OnOpened reads the TransportEngine passed as context and fills the caption, message,
 * rating and image. It then places the level items into a layout chosen by the level count and
 * subscribes the buttons and the sharing-change event. The action button shares a story when
 * player sharing is on and then closes; its caption follows the sharing flags through
 * RefreshActionButton.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class UIAllModificationWindow : UIBaseWindow
{
    [SerializeField]
    private UIWindowCaption m_WindowCaption;
	
    [SerializeField]
    private UILabel m_MessageLabel;
	
    [SerializeField]
    private UIEngineWindowRating m_Rating;
	
    [SerializeField]
    private UIBaseImage m_EngineImage;
    [SerializeField]
    private Transform m_ActionContent;
    [SerializeField]
    private UIBaseButton m_ActionButton;

    [SerializeField]
    private UIBaseButton m_CloseButton;
    [SerializeField]
    private List<UIAllModificationWindowModificationItem> m_ModificationItems;
    [SerializeField]
    private List<GameObject> m_ModificationItemsPositions;

    /// <summary>
    /// The action content sits 70 units further right when app sharing is enabled.
    /// </summary>
    static readonly Vector3 ACTION_CONTENT_POSITON_1 = new Vector3(0f, -488f);
    static readonly Vector3 ACTION_CONTENT_POSITON_2 = new Vector3(70f, -488f);

    public UIWindowCaption WindowCaption { get { return m_WindowCaption; } }
    public UILabel MessageLabel { get { return m_MessageLabel; } }
    public UIEngineWindowRating Rating { get { return m_Rating; } }
    public UIBaseImage EngineImage { get { return m_EngineImage; } }
    public Transform ActionContent { get { return m_ActionContent; } }
    public UIBaseButton ActionButton { get { return m_ActionButton; } }
    public UIBaseButton CloseButton { get { return m_CloseButton; } }

    TransportEngine m_Engine;

    protected override void OnOpened(object contextObject)
    {
        base.OnOpened(contextObject);

        // The context must be a TransportEngine; the following lines read m_Engine without a null
        // check.
        m_Engine = contextObject as TransportEngine;

        WindowCaption.text = LocMan.GetStr(m_Engine.ItemData.m_itemNameKey);
        MessageLabel.text = LocMan.GetStrFormat("top_upraded_congrats_desc", LocMan.GetStr(m_Engine.Modification.GetModificationItemForLevel(m_Engine.Modification.Level).m_itemNameKey), LocMan.GetStr(m_Engine.ItemData.m_itemNameKey));
        Rating.SetValue(m_Engine.Modification.Level, m_Engine.Modification.Level, m_Engine.ItemData.m_InventoryBack == ItemInventoryBack.Gold);
        EngineImage.TextureId = m_Engine.ItemData.m_itemId;

        RefreshActionButton();

        if (FacebookManager.Instance.AppSharingEnabled)
            ActionContent.localPosition = ACTION_CONTENT_POSITON_2;
        else
            ActionContent.localPosition = ACTION_CONTENT_POSITON_1;

        // Levels are 1-based, so slot i shows level i + 1. A level without an item leaves its slot
        // untouched, and m_ModificationItems needs at least MaxLevel entries.
        for (int i = 0; i < m_Engine.Modification.MaxLevel; ++i)
        {
            EngineModificationItem item = m_Engine.Modification.GetModificationItemForLevel(i + 1);
            if (item == null)
                continue;

            m_ModificationItems[i].gameObject.SetActive(true);
            m_ModificationItems[i].Init(item);
        }

        GameObject go=null;
        // MaxLevel 3, 4 or 5 picks the position group whose name contains "_3", "_4" or "_5"; any
        // other count, such as 2 or 6, uses the "_6" group.
        switch(m_Engine.Modification.MaxLevel)
        {
        case 3:
            go = m_ModificationItemsPositions.FirstOrDefault(x=>x.name.Contains("_3"));
            break;
        case 4:
            go = m_ModificationItemsPositions.FirstOrDefault(x=>x.name.Contains("_4"));
            break;
        case 5:
            go = m_ModificationItemsPositions.FirstOrDefault(x=>x.name.Contains("_5"));
            break;
        default:
            go = m_ModificationItemsPositions.FirstOrDefault(x=>x.name.Contains("_6"));
            break;
        }
        if(go!=null)
        {
            // Items are reparented to the group's children in order and centered on them; the loop
            // stops at the smaller of the child count and the item count.
            for(int i=0;i<go.transform.childCount&&i<m_ModificationItems.Count;i++)
            {
                m_ModificationItems[i].transform.parent = go.transform.GetChild(i);
                m_ModificationItems[i].transform.localPosition = Vector3.zero;
            }
        }

        FacebookManager.Instance.PlayerSharingEnabledChangeEvent += OnSharingChange;
        ActionButton.OnButtonClick += OnActionButtonClicked;
        CloseButton.OnButtonClick += OnCloseButtonClicked;
    }

    void RefreshActionButton()
    {
        string buttonText;
        // The share caption needs both app-wide and player sharing; otherwise the button reads as
        // close.
        if (FacebookManager.Instance.AppSharingEnabled && FacebookManager.Instance.PlayerSharingEnabled)
            buttonText = LocMan.GetStr("share_label");
        else
            buttonText = LocMan.GetStr("button_close");

        ActionButton.Caption = buttonText;
    }

    /// <summary>
    /// Only the sharing event is unsubscribed here, guarded against a null manager instance.
    /// </summary>
    protected override void OnClosed()
    {
        base.OnClosed();

        FacebookManager facebookManager = FacebookManager.Instance;
        if (facebookManager != null)
            facebookManager.PlayerSharingEnabledChangeEvent -= OnSharingChange;
    }

    void OnSharingChange(bool sharingEnabled)
    {
        RefreshActionButton();
    }

    void OnCloseButtonClicked(UIBaseControl sender)
    {
        Close();
    }

    void OnActionButtonClicked(UIBaseControl sender)
    {
        // Sharing here depends only on the player flag, and the window closes whether or not a
        // story was shared.
        if (FacebookManager.Instance.PlayerSharingEnabled)
        {
            FacebookGraphStory story = FacebookGraphStoryBuilder.BuildInstallEngineModification(m_Engine.ItemData);
            FacebookManager.Instance.ShareGraphStory(story, true);
        }

        Close();
    }
}
