/*
 * Reports the outcome of a map event and applies it when the window is dismissed. OnOpened takes a
 * ContextData holding the event and a success flag, and shows the event's character and title. It
 * then spawns one resource widget per success reward or failure loss into the grid, and sets the
 * result label and message. The description frame gets the taller height when nothing was listed.
 * The screen plane, OK and close buttons all lead to one handler, which closes the window and then
 * calls ApplyResult with the stored flag.
 */
using LorvoRiaUtils.Enumerations;
using Drameren;
using UnityEngine;

public class UIMapEventResultWindow : UIBaseWindow, ITestScriptEntity
{
    /// <summary>
    /// Y scale of the description frame when resources are listed. EXTENDED_FRAME_HEIGHT applies
    /// when the list is empty, so the text frame grows from 218 to 310.
    /// </summary>
    private const float DEFAULT_FRAME_HEIGHT = 218.0f;

    private const float EXTENDED_FRAME_HEIGHT = 310.0f;

    public UIBaseButton m_ScreenPlane;

    public UILabel m_WindowTitle;

    public UILabel m_TextLabel;

    public UIBaseImage m_CharacterImage;

    public UILabel m_CharacterNameLabel;

    public UILabel m_ResultLabel;

    public UIGridPlus m_ResourceGrid;

    public UIResourceItem m_ResourceItemPrefab;

    public UIBaseButton m_OKButton;

    public UIBaseButton m_CloseButton;

    public UISprite m_DescriptionFrameSprite;

    private MapEvent m_MapEvent;

    private bool m_IsSuccess;

    protected override void OnOpened(object context)
    {
        ContextData contextData = context as ContextData;
        m_MapEvent = contextData.m_MapEvent;
        m_IsSuccess = contextData.m_IsSuccess;
        // The character item id also serves as the texture id. The name label is set only when
        // ItemManager returns an item for that id.
        m_CharacterImage.TextureId = m_MapEvent.ItemData.GetCharacterItemId();
        var item = PrefabData<ItemManager>.Instance.GetItem(m_CharacterImage.TextureId);
        if (item != null)
        {
            m_CharacterNameLabel.text = LocMan.GetStr(item.m_itemNameKey);
        }

        m_WindowTitle.text = LocMan.GetStr(m_MapEvent.ItemData.m_itemNameKey);
        if (contextData.m_IsSuccess)
        {
            int itemsRewarded = 0;
            // Success widgets are created in the order gold, silver, experience, then success
            // items; each money or experience value counts only when above zero.
            if (m_MapEvent.ItemData.m_SuccessMoenyReal > 0)
            {
                AddResourceItem(UIResourceItem.GOLD, m_MapEvent.ItemData.m_SuccessMoenyReal);
                itemsRewarded++;
            }
            if (m_MapEvent.ItemData.m_SuccessMoenyGame > 0)
            {
                AddResourceItem(UIResourceItem.SILVER, m_MapEvent.ItemData.m_SuccessMoenyGame);
                itemsRewarded++;
            }
            if (m_MapEvent.ItemData.m_SuccessExpereince > 0)
            {
                AddResourceItem(UIResourceItem.EXPERIENCE, m_MapEvent.ItemData.m_SuccessExpereince);
                itemsRewarded++;
            }
            // Success items are added with no amount check, so an item with amount 0 still creates
            // a widget and counts as a reward.
            foreach (ItemPrice itemReward in m_MapEvent.ItemData.m_SuccessItems)
            {
                AddResourceItem(itemReward.m_ItemId, itemReward.m_Amount);
                itemsRewarded++;
            }
            // With no rewards, the result label is blank and the frame uses the extended height.
            // For example, a single silver reward gives the reward label and height 218.
            m_ResultLabel.text = itemsRewarded > 0 ? LocMan.GetStr("reward_label") : string.Empty;
            m_TextLabel.text = LocMan.GetStr(m_MapEvent.ItemData.m_SuccessMessageKey);
            if (m_DescriptionFrameSprite)
            {
                Vector3 frameScale = m_DescriptionFrameSprite.transform.localScale;
                frameScale.y = itemsRewarded > 0 ? DEFAULT_FRAME_HEIGHT : EXTENDED_FRAME_HEIGHT;
                m_DescriptionFrameSprite.transform.localScale = frameScale;
            }
        }
        else
        {
            // The failure branch lists losses as gold, silver and failure items, with no
            // experience case. Items with amount 0 or less are skipped and not counted.
            int itemsRewarded = 0;
            if (m_MapEvent.ItemData.m_FailureMoneyReal > 0)
            {
                AddResourceItem(UIResourceItem.GOLD, m_MapEvent.ItemData.m_FailureMoneyReal);
                itemsRewarded++;
            }

            if (m_MapEvent.ItemData.m_FailureMoneyGame > 0)
            {
                AddResourceItem(UIResourceItem.SILVER, m_MapEvent.ItemData.m_FailureMoneyGame);
                itemsRewarded++;
            }
            foreach (ItemPrice itemWon in m_MapEvent.ItemData.m_FailureItems)
            {
                if (itemWon.m_Amount > 0)
                {
                    AddResourceItem(itemWon.m_ItemId, itemWon.m_Amount);
                    itemsRewarded++;
                }
            }
            m_ResultLabel.text = itemsRewarded > 0 ? LocMan.GetStr("loss_label") : string.Empty;
            m_TextLabel.text = LocMan.GetStr(m_MapEvent.ItemData.m_FailureMessageKey);
            if (m_DescriptionFrameSprite)
            {
                Vector3 frameScale = m_DescriptionFrameSprite.transform.localScale;
                frameScale.y = itemsRewarded > 0 ? DEFAULT_FRAME_HEIGHT : EXTENDED_FRAME_HEIGHT;
                m_DescriptionFrameSprite.transform.localScale = frameScale;
            }
        }

        if (m_ScreenPlane != null)
        {
            m_ScreenPlane.OnButtonClick += OnCloseWindowButtonClicked;
        }
        if (m_OKButton != null)
        {
            m_OKButton.OnButtonClick += OnCloseWindowButtonClicked;
        }
        if (m_CloseButton != null)
        {
            m_CloseButton.OnButtonClick += OnCloseWindowButtonClicked;
        }
    }

    private void AddResourceItem(int itemId, int amount)
    {
        var childItem = Instantiate(m_ResourceItemPrefab);
        // Each call instantiates a new widget under the grid and resets it to the grid's local
        // origin. EnableLack is switched off before Init.
        childItem.transform.parent = m_ResourceGrid.transform;

        childItem.transform.localPosition = Vector3.zero;

        childItem.EnableLack = false;
        childItem.Init(itemId, amount);
    }

    protected override void OnClosed()
    {
        if (m_ScreenPlane != null)
        {
            m_ScreenPlane.OnButtonClick -= OnCloseWindowButtonClicked;
        }
        if (m_OKButton != null)
        {
            m_OKButton.OnButtonClick -= OnCloseWindowButtonClicked;
        }
        if (m_CloseButton != null)
        {
            m_CloseButton.OnButtonClick -= OnCloseWindowButtonClicked;
        }
    }

    private void OnCloseWindowButtonClicked(UIBaseControl obj)
    {
        // ApplyResult runs after Close, using the success flag captured in OnOpened.
        Close();
        m_MapEvent.ApplyResult(m_IsSuccess);
    }

    public bool CallEvent(ComponentId componentIdentifier, UIEventId eventIdentifier, int itemId)
    {
        // Only ButtonOk is handled. The OK button then follows the same close-and-apply path as a
        // player click.
        if (componentIdentifier == ComponentId.ButtonOk)
        {
            m_OKButton.SendMessage(eventIdentifier.GetStringValue());
            return true;
        }

        return false;
    }

    public class ContextData
    {
        public MapEvent m_MapEvent;

        public bool m_IsSuccess;
    }
}
