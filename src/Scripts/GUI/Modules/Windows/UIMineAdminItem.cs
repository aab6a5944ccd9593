using System;
using Drameren;
using LorvoRiaUtils.Enumerations;
using UnityEngine;

// A place for an administrator in the mine's administrator window: empty (with the button to buy one),
// taken by an administrator from the inventory, or by a friend who accepted the request.
public class UIMineAdminItem : MonoBehaviour
{
    public enum State
    {
        Empty,
        InGameAdmin,
        FriendAdmin
    }

    public UIBaseButton m_infoButton;
    public UIBaseButton m_BuyButton;
    public UILabel m_NameLabel;
    public UIGridPlus m_PriceList;
    public GameObject m_EmptyContent;
    public GameObject m_AdminContent;

    [NonSerialized]
    public State m_State;

    [NonSerialized]
    public AcceptedOutcomeMineHelpRequest m_FriendAdmin;

    private MineLogic m_Mine;
    private AdministratorItem m_Administrator;

    public event Action<UIMineAdminItem> OnChange;

    private void Awake()
    {
        if (m_BuyButton != null)
        {
            m_BuyButton.OnButtonClick += OnBuyButtonClick;
        }
    }

    public void Init(MineLogic mine, AdministratorItem administrator, AcceptedOutcomeMineHelpRequest friendAdmin, State state)
    {
        m_Mine = mine;
        m_Administrator = administrator;
        m_FriendAdmin = friendAdmin;
        m_State = state;
        Refresh();
    }

    public void Refresh()
    {
        bool empty = m_State == State.Empty;
        if (m_EmptyContent != null)
        {
            m_EmptyContent.SetActive(empty);
        }
        if (m_AdminContent != null)
        {
            m_AdminContent.SetActive(!empty);
        }
        if (m_NameLabel != null)
        {
            m_NameLabel.text = empty ? string.Empty : LocMan.GetStr(m_Administrator.m_itemNameKey);
        }
        if (m_PriceList != null)
        {
            UIResourceList.Fill(m_PriceList.gameObject, empty ? m_Administrator.GetPrice() : Pay.Empty, true);
            m_PriceList.repositionNow = true;
        }
    }

    private void OnBuyButtonClick(UIBaseControl sender)
    {
        Buy();
    }

    private void Buy()
    {
        Pay price = m_Administrator.GetPrice();
        if (m_State != State.Empty || !Tools.CheckWithdraw(price, "shop_purpose_buy", m_Administrator.m_itemNameKey, Buy))
        {
            return;
        }
        int purchasedBefore = PlayerProfileManager.Instance.PurchasedMoneyReal;
        Tools.Withdraw(price, GameTransactionContextType.mine, m_Administrator.m_itemId);
        InventoryManager.Instance.GetSlot(m_Administrator.m_itemId).AddItemsUnlimited(1);
        StatisticsManager.Instance.ReportMineAdministratorPurchase(m_Administrator.m_itemId, m_Mine.GroupId, price, Mathf.Abs(PlayerProfileManager.Instance.PurchasedMoneyReal - purchasedBefore));
        m_State = State.InGameAdmin;
        Refresh();
        if (OnChange != null)
        {
            OnChange(this);
        }
    }

    public bool CallEvent(ComponentId componentIdentifier, UIEventId eventIdentifier, int itemId = 0)
    {
        UIBaseButton button = componentIdentifier == ComponentId.ButtonBuyAdministrator ? m_BuyButton : componentIdentifier == ComponentId.ButtonInfo ? m_infoButton : null;
        if (button == null || !button.gameObject.activeInHierarchy)
        {
            return false;
        }
        button.SendMessage(eventIdentifier.GetStringValue());
        return true;
    }
}
