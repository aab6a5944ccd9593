/*
 * Asks the player to confirm tearing down a quarter and, on confirmation, refunds part of what the
 * quarter cost. OnOpened takes the BaseQuarterLogic as its context and closes at once if there is
 * none. It then fills the texts and subscribes the buttons, which OnClosed unsubscribes. Destroy
 * adds up the price of the quarter and of every earlier step of its upgrade chain, scales the sum
 * by a global multiplier and converts the gold share to game money. It then removes the quarter
 * and drops the refund at the camera position.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIQuarterDestroyWindow : UIBaseWindow, IDefaultButtonContainer
{
    #region Serialized_Properties
    [SerializeField] private UIBaseButton m_CloseButton = null;
    [SerializeField] private UIBaseButton m_CloseBackground = null;
    [SerializeField] private UIBaseButton m_DestroyButton = null;
    [SerializeField] private UIWindowCaption m_WindowCaption = null;

    [SerializeField] private UILabel m_WindowTextLabel = null;
    [SerializeField] private UILabel m_ButtonLabel = null;

    [SerializeField] private UIResizer[] m_Resizers = null;
    #endregion Serialized_Properties

    #region Properties

    public UIBaseButton DefaultButton
    {
        get { return m_DestroyButton; }
    }

    #endregion Properties

    #region Private_Variables

    private BaseQuarterLogic m_quarter;

    #endregion Private_Variables

    #region UIBaseWindow_Methods

    protected override void OnOpened(object context)
    {
        m_quarter = context as BaseQuarterLogic;
        if (m_quarter == null)
        {
            Close();
            return;
        }
        m_CloseBackground.OnButtonClick += OnCloseButtonClick;
        m_CloseButton.OnButtonClick += OnCloseButtonClick;
        m_DestroyButton.OnButtonClick += OnDestroyButtonClick;

        m_ButtonLabel.text = LocMan.GetStr("quarter_destroy_window_button");
        m_WindowTextLabel.text = LocMan.GetStrFormat("quarter_destroy_window_text", LocMan.GetStr(m_quarter.m_item.m_itemNameKey));

        if (m_WindowCaption != null)
        {
            m_WindowCaption.text = LocMan.GetStr("quarter_destroy_window_caption");
        }

        // Runs after the labels are filled, so each resizer sees the final texts.
        foreach (var resizer in m_Resizers)
        {
            resizer.UpdateSize();
        }
    }


    protected override void OnClosed()
    {
        m_CloseBackground.OnButtonClick -= OnCloseButtonClick;
        m_CloseButton.OnButtonClick -= OnCloseButtonClick;
        m_DestroyButton.OnButtonClick -= OnDestroyButtonClick;
    }
    #endregion UIBaseWindow_Methods

    #region Private_Methods



    private void Destroy()
    {
        if (m_quarter == null)
        {
            return;
        }

        Drameren.Pay pay = new Drameren.Pay();

        List<BaseItem> prevUpgrades = PrefabData<ItemManager>.Instance.GetUpgradeSequencePrevious(m_quarter.m_item);

        // The earlier steps from GetUpgradeSequencePrevious plus the current item cover every
        // price paid to reach this level.
        prevUpgrades.Add(m_quarter.m_item);

        // now iterate through all prev upgrades and sum the prices

        var allItemsPrice = new List<ItemPrice>();

        foreach (var upgrade in prevUpgrades)
        {
            var itemPay = upgrade.GetPrice();

            // game and real money are easy
            pay.m_GameMoney += itemPay.m_GameMoney;

            pay.m_RealMoney += itemPay.m_RealMoney;

            // items are merged by id

            foreach (var itemId in itemPay.m_Items)
            {
                // Item prices are merged by id: a level costing 2 of item 5 and another costing 3
                // of item 5 give a single entry of 5.
                var foundItemInPrice = allItemsPrice.FirstOrDefault(x => (x.m_ItemId == itemId.m_ItemId));

                if (foundItemInPrice != null)
                {
                    foundItemInPrice.m_Amount += itemId.m_Amount;
                }
                else
                {
                    allItemsPrice.Add(new ItemPrice { m_Amount = itemId.m_Amount, m_ItemId = itemId.m_ItemId });
                }
            }
        }

        pay.m_Items = allItemsPrice;

        // Amount given back as pay is a multipled of total price
        pay = Drameren.Pay.Multiply(pay, GameManager.Instance.m_globalParameters.GetFloat(GlobalParameters.Type.DestroyPriceMultiplier, 0.1f));
       
        // Gold left after scaling is converted at RealToGameMoneyRate and rounded up. For example,
        // 3 gold at a rate of 2.5 gives 7.5, which adds 8 game money. The gold is then set to
        // zero, so the refund holds no real money.
        pay.m_GameMoney += Mathf.CeilToInt(pay.m_RealMoney * GameManager.Instance.m_globalParameters.GetFloat(GlobalParameters.Type.RealToGameMoneyRate));
        // pay real money in game currency (convert)
        pay.m_RealMoney = 0;

        // remove quarter from view
        m_quarter.CityScreenLogic.DestroyQuarter(m_quarter);

        // drop money
        List<Drop> drops = new List<Drop>();
        // The drop is built after DestroyQuarter but still reads m_quarter.m_item through the
        // reference this window keeps.
        drops = Drameren.Tools.CreateDropFromPay(pay, false, GameTransactionContextType.quarter, m_quarter.m_item.m_itemId);

        // The drop starts and ends at the main camera position.
        Vector3 position = GameManager.Instance.MainCamera.transform.position;
        DropManager.Instance.EmitDrop(position, position, drops);
    }

    #region UIControlCallbacks

    /// <summary>
    /// Destroy runs before Close, so the refund is emitted while the window is still open.
    /// </summary>
    private void OnDestroyButtonClick(UIBaseControl obj)
    {
        Destroy();
        Close();
    }

    private void OnCloseButtonClick(UIBaseControl obj)
    {
        Close();
    }

    #endregion UIControlCallbacks

    #endregion Private_Methods
}
