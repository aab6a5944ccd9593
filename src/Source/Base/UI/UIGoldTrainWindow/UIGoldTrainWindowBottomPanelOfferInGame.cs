/*
 * Fills the bottom panel of a gold train offer that is bought with in-game currency. Initialize
 * reads the NewOffer context, shows a countdown, a remaining/original counter or neither, and sets
 * the buy button's icon and caption from the offer's gold or silver price. Update then refreshes
 * the countdown every frame while time remains.
 */
using System.Linq;
using Drameren;
using UnityEngine;

public class UIGoldTrainWindowBottomPanelOfferInGame : UIGoldTrainWindowBottomPanel {
    /// <summary>
    /// Texture ids set on the buy button icon to show which currency the price is in.
    /// </summary>
    private const int GoldTextureId = 900003;
    private const int SilverTextureId = 900004;

    public GameObject m_ContaiterTimer;
    public GameObject m_ContaiterAmount;
    public UILabel m_AmountLabel;
    public UITimer m_Timer;
    public UILabel m_BuyButtonLabel;
    public UIBaseImage m_BuyButtonIcon;

    private NewOffer m_Offer;

    public BaseItem ItemData { get; private set; }

    public override void Initialize(object context) {
        m_Offer = context as NewOffer;

        var rewardItemPrice = m_Offer.RewardItems.FirstOrDefault();
        if ( rewardItemPrice != null ) {
            ItemData = PrefabData<ItemManager>.Instance.GetItem(rewardItemPrice.m_ItemId);
        }

        // Time left takes priority over the amount counter, so an offer that has both shows only
        // the timer.
        if ( m_Offer.RemainTime > 0 ) {
            m_ContaiterTimer.SetActive(true);
            m_ContaiterAmount.SetActive(false);
            m_Timer.UpdateTime(m_Offer.GetRemainingTime());

        } else if ( m_Offer.OriginalAmount > 0 ) {
            m_ContaiterTimer.SetActive(false);
            m_ContaiterAmount.SetActive(true);
            m_AmountLabel.text = string.Format("{0}/{1}", m_Offer.RemainingAmount, m_Offer.OriginalAmount);
        }
        else {
            m_ContaiterTimer.SetActive(false);
            m_ContaiterAmount.SetActive(false);
        }

        // Gold wins when both prices are nonzero. When both are zero, the icon and caption are
        // left as they were.
        if ( m_Offer.InGamePriceGold != 0 ) {
            m_BuyButtonIcon.TextureId = GoldTextureId;
            m_BuyButtonLabel.text = LocMan.GetStrFormat("bank_buy_button", m_Offer.InGamePriceGold);
        }
        else if ( m_Offer.InGamePriceSilver != 0 ) {
            m_BuyButtonIcon.TextureId = SilverTextureId;
            m_BuyButtonLabel.text = LocMan.GetStrFormat("bank_buy_button", m_Offer.InGamePriceSilver);
        }
    }

    void Update() {
        // m_Offer is null until Initialize runs, so the timer is not touched before that.
        if ( m_Offer != null && m_Offer.RemainTime > 0 ) {
            m_Timer.UpdateTime(m_Offer.GetRemainingTime());
        }
    }
}
