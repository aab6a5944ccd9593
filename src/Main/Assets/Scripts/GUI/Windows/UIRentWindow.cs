/*
 * Offers to rent a transport engine, optionally with a full set of wagons, for real money.
 * OnOpened fills the portrait, texts and icon from ContextData and works out the price once. The
 * action button checks and withdraws that price and deposits the rented engine and wagons into the
 * inventory. It then builds a TransportProfile from free matching engines and wagons, closes the
 * window and passes the profile to the context's m_Action. The close and background buttons only
 * close the window.
 */
using System;

using UnityEngine;

using System.Linq;
using System.Collections.Generic;

using Drameren;
using ItemData;


public class UIRentWindow : UIBaseWindow
{
    #region Private Members
    [SerializeField]
    private UIBaseImage m_CharacterImage;
    [SerializeField]
    private UILabel m_CharacterLabel;
    [SerializeField]
    private UIBaseButton m_ActionButton;
    [SerializeField]
    private UIBaseButton m_CloseButton;
    [SerializeField]
    private UIBaseButton m_BackgroundButton;
    [SerializeField]
    private UIResourceItem m_Cost;
    [SerializeField]
    private UIBaseImage m_Icon;
    [SerializeField]
    private UILabel m_WindowCaption;
    [SerializeField]
    private UILabel m_WindowText;

    private Action m_ActionButtonAction;
    /// <summary>
    /// Price worked out in OnOpened and charged in OnActionButtonClicked; only its real money is
    /// shown.
    /// </summary>
    Pay m_price;
    #endregion
    #region Public Properties
    public TransportItem Transport
    {
        get;
        private set;
    }

    public WagonItem Wagon
    {
        get;
        private set;
    }

    public Contract Contract
    {
        get;
        private set;
    }
    #endregion

    protected override void OnOpened(object baseContext)
    {
        base.OnOpened(baseContext);

        var contextData = baseContext as ContextData;
        if (contextData != null)
        {
            var characterItem = PrefabData<ItemManager>.Instance.GetItem(contextData.m_CharacterItemId);
            m_CharacterImage.TextureId = contextData.m_CharacterItemId;
            m_CharacterLabel.text = characterItem != null ? LocMan.GetStr(characterItem.m_itemNameKey) : string.Empty;

            m_WindowCaption.text = LocMan.GetStr(contextData.m_WindowCaptionMessageKey);
            m_WindowText.text = LocMan.GetStr(contextData.m_WindowWarningTextMessageKey);

            Transport = contextData.m_TransportItem;
            Wagon = contextData.m_WagonItem;

            // The price is the transport's real money plus one wagon's real money times
            // m_WagonCountLimit. For example, a transport at 10 with wagons at 2 and a limit of 4
            // costs 18. A positive rent factor on the contract then scales it through
            // Pay.Multiply; a factor of zero or less leaves it unchanged.
            var transportPrice = Transport.GetPrice();
            m_price.m_RealMoney += transportPrice.m_RealMoney;

            if (Wagon != null)
            {
                m_price.m_RealMoney += Wagon.GetPrice().m_RealMoney * Transport.m_WagonCountLimit;
            }

            if (contextData.m_Contract != null)
            {
                if (contextData.m_Contract.ItemData.m_rentContractFactor > 0.0f)
                {
                    m_price = Pay.Multiply(m_price, contextData.m_Contract.ItemData.m_rentContractFactor);
                }
            }

            m_Cost.Init(UIResourceItem.GOLD, m_price.m_RealMoney, true);

            m_Icon.TextureId = Transport.m_itemId;
        }

        m_ActionButton.OnButtonClick += OnActionButtonClicked;
        m_CloseButton.OnButtonClick += OnCloseButtonClicked;
        m_BackgroundButton.OnButtonClick += OnCloseButtonClicked;
    }

    protected override void OnClosed()
    {
        m_ActionButton.OnButtonClick -= OnActionButtonClicked;
        m_CloseButton.OnButtonClick -= OnCloseButtonClicked;
        m_BackgroundButton.OnButtonClick -= OnCloseButtonClicked;

        base.OnClosed();
    }

    #region Event Handlers
    private void OnActionButtonClicked(UIBaseControl sender)
    {
        // The engine slot, and the wagon slot when there are wagons, must exist before anything is
        // charged; a missing slot logs an error and stops.
        InventorySlot enginSlot = InventoryManager.Instance.GetSlot(Transport.m_itemId);

        if (enginSlot == null)
        {
            Debug.LogError("Cannot find inventory slot");
            return;
        }
        BaseItem baseItem = Transport as BaseItem;
            
        if (baseItem is TransportItem == false)
        {
            Debug.LogError("Item is not TransportItem");
            return;
        }

        InventorySlot wagonSlot = null;

        if (Wagon != null)
        {
            wagonSlot = InventoryManager.Instance.GetSlot(Wagon.m_itemId);

            if (wagonSlot == null)
            {
                Debug.LogError("Cannot find inventory slot");
                return;
            }
        }

        // If the check fails, the click ends here. The callback reruns this whole handler,
        // including the slot checks.
        if (!Tools.CheckWithdraw(m_price, "shop_purpose_buy_item", Transport.m_itemNameKey, () => OnActionButtonClicked(sender)))
        {
            return;
        }

        //По причине того, что за аренду состава можно нагибать деньги,
        //не таная денег.  нам надо это отслеживать.
        int moneyBefore = PlayerProfileManager.Instance.PurchasedMoneyReal;

        // The withdraw sits between two readings of PurchasedMoneyReal, so the reported figure is
        // how far this rent moved that counter. Math.Abs makes it positive in either direction.
        Tools.Withdraw(m_price, GameTransactionContextType.rent, Transport.m_itemId);
        int calculatedpurchase = Math.Abs(PlayerProfileManager.Instance.PurchasedMoneyReal-moneyBefore);

        StatisticsManager.Instance.ReportEngineRent(Transport.m_itemId,m_price, calculatedpurchase);

        Tools.Deposit(new Pay()
            {
                m_Items = new List<ItemPrice>()
                {
                    new ItemPrice(enginSlot.ItemId, 1)
                }
            }, GameTransactionContextType.rent, Transport.m_itemId);


        TransportProfile profile = new TransportProfile();
        // Takes the first engine of the rented item that is neither occupied nor broken. If there
        // is none, it logs a warning and returns before the wagons and the callback.
        profile.m_engine = TransportManager.Instance.Engines.Where(
            (TransportEngine e) =>
            (e.ItemData.m_itemId == Transport.m_itemId && !e.Occupied && !e.Broken)).FirstOrDefault();


        if (profile.m_engine == null)
        {
            Debug.LogWarning("!!!! Cannot find Engine !!!!");
            return;
        }

        if (Wagon != null)
        {
            // Deposits m_WagonCountLimit wagons, then takes up to that many unoccupied leasehold
            // wagons of the rented type. Without a wagon, the profile gets an empty array rather
            // than null.
            Tools.Deposit(new Pay()
            {
                m_Items = new List<ItemPrice>()
                {
                    new ItemPrice(wagonSlot.ItemId, Transport.m_WagonCountLimit)
                }
            }, GameTransactionContextType.rent, Transport.m_itemId);


            profile.m_wagons = TransportManager.Instance.Wagons.Where(
                (TransportWagon w) =>
                (w.ItemData.m_itemId == Wagon.m_itemId && !w.Occupied && w.ItemData.m_Leasehold)).Take(Transport.m_WagonCountLimit).ToArray();
        }
        else
        {
            profile.m_wagons = new TransportWagon[0];
        }

        SoundManager.Instance.PlaySound("sfx_022");
        Close();
        // Runs after Close and reads the context again; a null m_Action means the profile is built
        // but passed to no one.
        if ((this.GetContext() as ContextData).m_Action != null)
        {
            (this.GetContext() as ContextData).m_Action(profile);
        }
    }

    private void OnCloseButtonClicked(UIBaseControl sender)
    {
        Close();
    }
    #endregion
    #region Public Types
    public class ContextData
    {
        public TransportItem m_TransportItem;
        public WagonItem m_WagonItem;
        public Contract m_Contract;
        public Action<TransportProfile> m_Action;
        public TransportProfile m_TransportProfile;

        /// <summary>
        /// Defaults apply unless the caller overrides them: the train caption and warning keys and
        /// a fixed character item for the portrait.
        /// </summary>
        public string m_WindowCaptionMessageKey = "rent_window_train_caption";
        public string m_WindowWarningTextMessageKey = "rent_window_train_warning_text";
        public int m_CharacterItemId = 381;
    }
    #endregion
}
