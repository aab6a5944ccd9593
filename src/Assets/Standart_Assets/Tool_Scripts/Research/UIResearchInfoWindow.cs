/*
 * Shows the details of one research in a window: name, description and image, plus either a lock
 * panel saying why it is unavailable or a start button with its price. OnOpened takes the Research
 * from a ContextData, fills the fixed texts, wires the buttons and calls Refresh, which runs again
 * whenever the window regains focus. Refresh chooses the locked or regular display from
 * CheckUnlock. Both displays store the redirect target in the redirect button's UserData, and the
 * click handler routes on that object's type. Test scripts and the guide reach the buttons through
 * LocateWidget, ShowGuide and CallEvent.
 */
using System;
using System.Linq;
using UnityEngine;
using LorvoRiaUtils.Enumerations;

public class UIResearchInfoWindow : UIBaseWindow, ITestScriptEntity
{
    #region ContextData definition

    /// <summary>
    /// Context for OpenWindow; m_Research is the research this window displays.
    /// </summary>
    public class ContextData
    {
        public Research m_Research;
    }

    #endregion

    #region Editor definition

    [SerializeField]
    private UIBaseButton m_CloseButton;
    [SerializeField]
    private UIBaseButton m_ResearchButton;
    [SerializeField]
    private UIBaseButton m_RedirectButton;

    [SerializeField]
    private UIBaseImage m_ResearchButtonPriceImage;

    [SerializeField]
    private UILabel m_ItemNameLabel;
    [SerializeField]
    private UILabel m_ItemDescriptionLabel;
    [SerializeField]
    private UIBaseImage m_ItemImage;


    [SerializeField]
    private GameObject m_LockObject;
    [SerializeField]
    private UILabel m_LockReasonLabel;

    #endregion

    public UIBaseButton CloseButton { get { return this.m_CloseButton; } }
    public UIBaseButton ResearchButton { get { return this.m_ResearchButton; } }
    public UIBaseButton RedirectButton { get { return this.m_RedirectButton; } }

    public UIBaseImage ResearchButtonPriceImage { get { return this.m_ResearchButtonPriceImage; } }

    public UILabel ItemNameLabel { get { return this.m_ItemNameLabel; } }
    public UILabel ItemDescriptionLabel { get { return this.m_ItemDescriptionLabel; } }
    public UIBaseImage ItemImage { get { return this.m_ItemImage; } }

    public GameObject LockObject { get { return this.m_LockObject; } }
    public UILabel LockReasonLabel { get { return this.m_LockReasonLabel; } }

    public Research Research { get; private set; }

    #region UIBaseWindow implementation

    /// <summary>
    /// m_Research is read straight from the context, so the context must be a ContextData carrying
    /// a research. Research is assigned before Refresh because every display step reads it.
    /// </summary>
    protected override void OnOpened(object contextObject)
    {
        base.OnOpened(contextObject);

        var contextData = contextObject as ContextData;
        this.Research = contextData.m_Research;

        this.ItemNameLabel.text = LocMan.GetStr(this.Research.Item.m_itemNameKey);
        this.ItemDescriptionLabel.text = LocMan.GetStr(this.Research.Item.m_itemDescriptionKey);
        this.ItemImage.TextureId = this.Research.Item.m_itemId;

        this.RedirectButton.Caption = LocMan.GetStr("show_btn");

        this.CloseButton.OnButtonClick += OnCloseButtonClicked;
        this.ResearchButton.OnButtonClick += OnResearchButtonClicked;
        this.RedirectButton.OnButtonClick += OnRedirectButtonClicked;

        this.Refresh();
    }

    /// <summary>
    /// Running Refresh again on focus lets the lock state, button and price follow changes made
    /// while another window was on top.
    /// </summary>
    protected override void OnFocused()
    {
        base.OnFocused();

        this.Refresh();
    }

    #endregion

    /// <summary>
    /// Routes on the object the display methods left in UserData. A TransportItem opens the craft
    /// window focused on that item, and a TransportEngine starts the engine-installation guide for
    /// this research. Anything else, including null, does nothing. Both branches close all windows
    /// first.
    /// </summary>
    private void OnRedirectButtonClicked(UIBaseControl sender)
    {
        var redirectionTarget = this.RedirectButton.UserData;

        if (redirectionTarget is TransportItem)
        {
            var transportItem = (TransportItem)redirectionTarget;

            UICraftWindow.ContextData windowContext = new UICraftWindow.ContextData();
            windowContext.m_FocusItemId = transportItem.m_itemId;

            WindowsManager.Instance.CloseAllWindows();
            WindowsManager.Instance.OpenWindow("UICraftWindow", windowContext, true, false);
        }
        else if (redirectionTarget is TransportEngine)
        {
            WindowsManager.Instance.CloseAllWindows();
            Guide.InstallEngineModificationByReserch(this.Research);
        }
    }

    private void OnResearchButtonClicked(UIBaseControl sender)
    {
        this.StartResearching(this.Research);
    }

    private void OnCloseButtonClicked(UIBaseControl sender)
    {
        this.Close();
    }

    /// <summary>
    /// When CheckUnlock fails, the error it left in reason decides the lock text and the redirect
    /// target; the locked display also handles a null error.
    /// </summary>
    public void Refresh()
    {
        var reason = new OptionalOut<GameError>();

        if (this.Research.Item.CheckUnlock(reason))
        {
            this.DisplayRegularState();
        }
        else
        {
            this.DisplayLockedState(reason.Value);
        }
    }

    /// <summary>
    /// Lock text depends on the error type. A missing research shows that research's name, missing
    /// items show the item's name, and a level requirement shows the level. Any other error uses
    /// its own message, and a null error clears the label.
    /// </summary>
    private void DisplayLockedState(GameError lockReason)
    {
        this.LockObject.SetActive(true);

        /// Lock reason
        if (lockReason == null)
        {
            this.m_LockReasonLabel.text = string.Empty;
        }
        else if (lockReason is RequireResearchError)
        {
            var e = lockReason as RequireResearchError;
            var research = ResearchManager.Instance.FindResearch(e.ResearchItemId);
            this.m_LockReasonLabel.text = LocMan.GetStrFormat("research_info_need_other_research", LocMan.GetStr(research.Item.m_itemNameKey));
        }
        else if (lockReason is RequireItemsError)
        {
            var e = lockReason as RequireItemsError;
            var item = PrefabData<ItemManager>.Instance.GetItem(e.ResourceItemId);
            this.m_LockReasonLabel.text = LocMan.GetStrFormat("research_info_need_buy_transport", LocMan.GetStr(item.m_itemNameKey));
        }
        else if (lockReason is RequireUserLevelError)
        {
            var e = lockReason as RequireUserLevelError;
            this.m_LockReasonLabel.text = LocMan.GetStrFormat("player_req_level", e.RequiredLevel);
        }
        else
        {
            this.m_LockReasonLabel.text = lockReason.GetMessage();
        }

        /// Buttons
        this.ResearchButton.gameObject.SetActive(false); // because research is locked
        // Cleared first so a target from an earlier Refresh never survives. Only a
        // RequireItemsError whose item is a TransportItem not hidden from the shop sets a new one,
        // and the button shows only when a target was set.
        this.RedirectButton.UserData = null;

        if (lockReason is RequireItemsError)
        {
            int itemId = (lockReason as RequireItemsError).ResourceItemId;
            TransportItem item = PrefabData<ItemManager>.Instance.GetItem(itemId) as TransportItem;

            if ((item != null) && (!item.m_ShopHide))
            {
                this.RedirectButton.UserData = item;
            }
        }

        this.RedirectButton.gameObject.SetActive((this.RedirectButton.UserData != null));
    }

    /// <summary>
    /// Hides the lock panel and shows the priced start button only for an unlocked research that
    /// has not been started; a redirect is offered only once the research is done.
    /// </summary>
    private void DisplayRegularState()
    {
        this.LockObject.SetActive(false);

        var showResearchButton = this.Research.State == ResearchState.NotResearched
            && this.Research.Item.CheckUnlock(null);
        this.ResearchButton.gameObject.SetActive(showResearchButton);

        if (showResearchButton)
        {
            // Price goes by priority: real money, then game money, then the first listed item. For
            // example, 0 real money and 500 game money uses the game-money icon, and the caption
            // is the start label followed by 500. With no positive money and no items, the icon id
            // is 0 and the caption is empty.
            var researchPay = this.Research.GetStartResearchingPay();

            if (researchPay.m_RealMoney > 0)
            {
                this.ResearchButtonPriceImage.TextureId = 900003;
                this.ResearchButton.Caption = string.Format("{0} {1}",
                       LocMan.GetStr("research_info_window_start_label"),
                       researchPay.m_RealMoney);
            }
            else if (researchPay.m_GameMoney > 0)
            {
                this.ResearchButtonPriceImage.TextureId = 900004;
                this.ResearchButton.Caption = string.Format("{0} {1}",
                   LocMan.GetStr("research_info_window_start_label"),
                   researchPay.m_GameMoney);
            }
            else if (researchPay.m_Items != null)
            {
                var priceItem = researchPay.m_Items.FirstOrDefault();
                if (priceItem != null)
                {
                    this.ResearchButtonPriceImage.TextureId = priceItem.m_ItemId;
                    this.ResearchButton.Caption = string.Format("{0} {1}",
                        LocMan.GetStr("research_info_window_start_label"),
                        priceItem.m_Amount);
                }
                else
                {
                    this.ResearchButtonPriceImage.TextureId = 0;
                    this.ResearchButton.Caption = string.Empty;
                }
            }
            else
            {
                this.ResearchButtonPriceImage.TextureId = 0;
                this.ResearchButton.Caption = string.Empty;
            }
        }
        
        // Reset on every Refresh, so a redirect exists only while the research is Researched,
        // using the target ResearchUtility reports; the button hides when that target is null.
        this.RedirectButton.UserData = null;

        if (this.Research.State == ResearchState.Researched)
        {
            this.RedirectButton.UserData = ResearchUtility.GetRedirectFromResearchTarget(this.Research);
        }

        this.RedirectButton.gameObject.SetActive((this.RedirectButton.UserData != null));
    }

    /// <summary>
    /// Closes the window once researching starts. On failure the error goes to GameErrorHandler. A
    /// Recovered result retries with the same research, and each failed retry goes back through the
    /// handler.
    /// </summary>
    private void StartResearching(Research research)
    {
        var error = new OptionalOut<GameError>();
        var result = ResearchManager.Instance.StartResearching(research, error);

        if (result)
        {
            this.Close();
        }
        else
        {
            GameErrorHandler.Handle(error.Value, result1 =>
            {
                if (result1 == GameErrorHandleResult.Recovered)
                {
                    StartResearching(research);
                }
            });
        }
    }

    #region ITestScriptEntity

    /// <summary>
    /// "CLOSE" and "RESEARCH" are resolved here; every other tag falls back to the base window.
    /// </summary>
    public override GameObject LocateWidget(string tag)
    {
        if (tag == "CLOSE")
        {
            return this.CloseButton.gameObject;
        }
        else if (tag == "RESEARCH")
        {
            return this.ResearchButton.gameObject;
        }
        else
        {
            return base.LocateWidget(tag);
        }
    }

    #endregion

    #region Guide

    /// <summary>
    /// If this window's research item is not among the sent ids, the pending action queue is
    /// cancelled. Otherwise the research button's BaseGuide, if present, is shown.
    /// </summary>
    public void ShowGuide(int[] SendedIDs)
    {
        if (!SendedIDs.Contains(this.Research.Item.m_itemId))
        {
            ActionQueue.CancelActionQueue();
            return;
        }

        var button = m_ResearchButton.GetComponent<BaseGuide>();

        if (button != null)
            button.ShowGuide();
    }

    /// <summary>
    /// Sends a Unity message named by the event id's string value to the research or close button
    /// and returns true; any other component id returns false.
    /// </summary>
    public bool CallEvent(ComponentId componentIdentifier, UIEventId eventIdentifier, int itemId)
    {
        if (componentIdentifier == ComponentId.ButtonResearch)
        {
            m_ResearchButton.SendMessage(eventIdentifier.GetStringValue());
            return true;
        }

        if (componentIdentifier == ComponentId.ButtonClose)
        {
            m_CloseButton.SendMessage(eventIdentifier.GetStringValue());
            return true;
        }

        return false;
    }

    #endregion
}
