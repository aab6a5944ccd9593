/*
 * Offers a map event to the player before it is accepted. OnOpened sets Hold on the event and
 * shows its character, title, description and price. It also subscribes to the event's Finished
 * notification, so the window closes if the event ends while it is open. Dismissing clears Hold
 * and the end button discards the event. The start button checks the price, and once it can be
 * paid, StartEvent closes the window, withdraws the price, reports statistics and accepts the
 * event.
 */
using LorvoRiaUtils.Enumerations;
using Drameren;
using UnityEngine;

public class UIMapEventWindow : UIBaseWindow, ITestScriptEntity
{
    private const float DEFAULT_FRAME_HEIGHT = 218.0f;

    private const float EXTENDED_FRAME_HEIGHT = 310.0f;

    public UIBaseButton m_ScreenPlane;

    public UILabel m_WindowTitle;

    public UILabel m_TextLabel;

    public UIBaseImage m_CharacterImage;

    public UILabel m_CharacterNameLabel;

    public UIResourceItem m_ResourceItem;

    public UIBaseButton m_StartButton;

    public UIBaseButton m_EndButton;

    public UIBaseButton m_CloseButton;

    public UISprite m_DescriptionFrameSprite;

    public UILabel m_StartButtonLabel;

    private MapEvent m_MapEvent;

    protected override void OnOpened(object context)
    {
        m_MapEvent = context as MapEvent;
        // Hold is cleared here only by the plane or close button. The start and end paths close
        // the window without resetting it.
        m_MapEvent.Hold = true;
        m_CharacterImage.TextureId = m_MapEvent.ItemData.GetCharacterItemId();
        var item = PrefabData<ItemManager>.Instance.GetItem(m_CharacterImage.TextureId);
        if (item != null)
        {
            m_CharacterNameLabel.text = LocMan.GetStr(item.m_itemNameKey);
        }

        m_WindowTitle.text = LocMan.GetStr(m_MapEvent.ItemData.m_itemNameKey);
        m_TextLabel.text = LocMan.GetStr(m_MapEvent.ItemData.m_itemDescriptionKey);
        m_ResourceItem.EnableLack = false;
        // Only one price is shown, chosen in the order real money, game money, first price item.
        // With none, the widget is hidden, which also selects the extended frame height below.
        if (m_MapEvent.ItemData.m_priceReal > 0)
        {
            m_ResourceItem.Init(UIResourceItem.GOLD, m_MapEvent.ItemData.m_priceReal);
        }
        else if (m_MapEvent.ItemData.m_priceGame > 0)
        {
            m_ResourceItem.Init(UIResourceItem.SILVER, m_MapEvent.ItemData.m_priceGame);
        }
        else if (m_MapEvent.ItemData.m_priceItems.Length > 0)
        {
            m_ResourceItem.Init(m_MapEvent.ItemData.m_priceItems[0].m_ItemId, m_MapEvent.ItemData.m_priceItems[0].m_Amount);
        }
        else
        {
            m_ResourceItem.gameObject.SetActive(false);
        }

        if (m_DescriptionFrameSprite)
        {
            Vector3 frameScale = m_DescriptionFrameSprite.transform.localScale;
            // Reads the widget's own active flag, so the frame is taller exactly when no price was
            // shown.
            frameScale.y = m_ResourceItem.gameObject.activeSelf ? DEFAULT_FRAME_HEIGHT : EXTENDED_FRAME_HEIGHT;
            m_DescriptionFrameSprite.transform.localScale = frameScale;
        }

        if (m_StartButtonLabel)
        {
            // The start label asks to watch an ad when the event has m_ShowAd set; otherwise it
            // uses the help label.
            if (m_MapEvent.ItemData.m_ShowAd)
            {
                m_StartButtonLabel.text = LocMan.GetStr("button_watch_ad");
            }
            else
            {
                m_StartButtonLabel.text = LocMan.GetStr("help_button_label");
            }
        }
        if (m_MapEvent != null)
        {
            m_MapEvent.Finished += OnEventFinished;
        }
        if (m_ScreenPlane != null)
        {
            m_ScreenPlane.OnButtonClick += OnCloseWindowButtonClicked;
        }
        if (m_StartButton != null)
        {
            m_StartButton.OnButtonClick += OnStartClick;
        }
        if (m_EndButton != null)
        {
            m_EndButton.OnButtonClick += OnEndClick;
        }
        if (m_CloseButton != null)
        {
            m_CloseButton.OnButtonClick += OnCloseWindowButtonClicked;
        }
    }

    private void OnEventFinished(MapEvent mapEvent)
    {
        Close();
    }

    protected override void OnClosed()
    {
        if (m_MapEvent != null)
        {
            m_MapEvent.Finished -= OnEventFinished;
        }
        if (m_ScreenPlane != null)
        {
            m_ScreenPlane.OnButtonClick -= OnCloseWindowButtonClicked;
        }
        if (m_StartButton != null)
        {
            m_StartButton.OnButtonClick -= OnStartClick;
        }
        if (m_EndButton != null)
        {
            m_EndButton.OnButtonClick -= OnEndClick;
        }
        if (m_CloseButton != null)
        {
            m_CloseButton.OnButtonClick -= OnCloseWindowButtonClicked;
        }        
    }

    private void OnCloseWindowButtonClicked(UIBaseControl obj)
    {
        m_MapEvent.Hold = false;
       
        Close();
    }

    private void OnStartClick(UIBaseControl obj)
    {
        // CheckWithdraw is given StartEvent as its callback; here StartEvent runs directly only
        // when the check returns true.
        if (Tools.CheckWithdraw(m_MapEvent.ItemData.GetPrice(), null, null, StartEvent))
        {
            StartEvent();
        }
    }

    private void OnEndClick(UIBaseControl obj)
    {
        m_MapEvent.DiscardEvent();
        Close();
    }

    private void StartEvent()
    {
        Close();

        Pay price = m_MapEvent.ItemData.GetPrice();
        // The real-money balance is sampled before and after Withdraw, and the absolute difference
        // is reported as real money spent. For example, 120 before and 100 after reports 20.
        int before = PlayerProfileManager.Instance.PurchasedMoneyReal;
        Tools.Withdraw(price, GameTransactionContextType.mapEvent, m_MapEvent.ItemData.m_itemId);
        StatisticsManager.Instance.ReportMapEventStart(m_MapEvent.ItemData.m_itemId,
                                                       price,
                                                       Mathf.Abs(PlayerProfileManager.Instance.PurchasedMoneyReal - before));
        // AcceptEvent comes last, after the window has closed and the price has been taken.
        m_MapEvent.AcceptEvent();
    }

    public bool CallEvent(ComponentId componentIdentifier, UIEventId eventIdentifier, int itemId)
    {
        if (componentIdentifier == ComponentId.ButtonOk)
        {
            // Test scripts press the start button through ButtonOk, which runs the same price
            // check as a player click.
            m_StartButton.SendMessage(eventIdentifier.GetStringValue());
            return true;
        }

        return false;
    }
}
