/*
 * Offers to sell or restore a mine. OnOpened binds the mine passed as context into the item view,
 * shows the administrator panel only when the mine names an acceptable administrator item, prints
 * the sell price and subscribes the three buttons. OnClosed unsubscribes them after the base
 * handling. Selling closes the window, sells the mine and may drop an administrator item;
 * restoring passes the same mine to the recover window.
 */
using System;
using Drameren;
using UnityEngine;
using Utils;
using LorvoRiaUtils.Enumerations;

public class UIMineSellWindow : UIBaseWindow, IDefaultButtonContainer, ITestScriptEntity
{
    [SerializeField]
    private UILabel m_PriceLabel = null;

    [SerializeField]
    private UIBaseImage m_PriceImage = null;

    [SerializeField]
    private UIBaseImage m_DropImage = null;

    [SerializeField]
    private UIBaseButton m_CloseButton = null;

    [SerializeField]
    private UIBaseButton m_SellButton = null;

    [SerializeField]
    private UIBaseButton m_RestoreButton = null;

    [SerializeField]
    private UIZoneMineItem m_MineItem = null;

    [SerializeField]
    private GameObject m_AdminInfoPanel = null;

    private MineLogic m_Mine;

    public UIBaseButton DefaultButton
    {
        get
        {
            return m_SellButton;
        }
    }

    protected override void OnOpened (object context)
    {
        m_Mine = context as MineLogic;
        m_MineItem.Bind(m_Mine.ItemData);

        // A result of 0 means there is no acceptable administrator item, so the panel is hidden;
        // any other value becomes the drop icon.
        int d = m_Mine.GetAcceptableAdministratorItemId();

        if (d == 0)
        {
            m_AdminInfoPanel.SetActive(false);
        }
        else
        {
            m_AdminInfoPanel.SetActive(true);
            m_DropImage.TextureId = m_Mine.GetAcceptableAdministratorItemId();
        }

        m_PriceImage.TextureId = 900009;
        // Only the game-money part of the sell price is shown.
        m_PriceLabel.text = m_Mine.GetSellPrice().m_GameMoney.ToString();

        m_CloseButton.OnButtonClick += OnCloseButtonClick;
        m_SellButton.OnButtonClick += OnSellButtonClick;
        m_RestoreButton.OnButtonClick += OnRestoreButtonClick;
    }

    private void OnRestoreButtonClick(UIBaseControl obj)
    {
        // This window closes first, then the recover window opens with the same mine as its
        // context.
        Close();
        WindowsManager.Instance.OpenWindow("UIMineRecoverWindow",m_Mine,false,false);
    }

    protected override void OnClosed()
    {
        base.OnClosed();

        m_CloseButton.OnButtonClick -= OnCloseButtonClick;
        m_SellButton.OnButtonClick -= OnSellButtonClick;
        m_RestoreButton.OnButtonClick -= OnRestoreButtonClick;
    }

    private void OnCloseButtonClick(UIBaseControl obj)
    {
        Close();
    }

	void OnSellButtonClick(UIBaseControl obj)
	{

        // When CanSell is false nothing happens and the window stays open.
        if (m_Mine.CanSell())
        {
            Close();
            m_Mine.Sell();
			// The drop chance comes from the global parameters, with 0 passed as the fallback, and
			// Roll decides whether a drop happens.
			float droppingProbability = GameManager.Instance.m_globalParameters.GetFloat(GlobalParameters.Type.AdministratorDropProbability, 0);

            if (RandomManager.Instance.Roll(droppingProbability))
            {
                int administratorItemId = m_Mine.GetAcceptableAdministratorItemId();

                // A drop also needs a positive item id and room left in the inventory for that
                // item.
                if (administratorItemId > 0)
                {
                    var amoutToFill = InventoryManager.AmountUntilInventoryOverload(administratorItemId);

                    if (amoutToFill > 0)
                    {
                        // Emits a single administrator item at the mine's position, tagged with
                        // the mine context and the mine's item id.
                        Drop drop = new ItemDrop(1, administratorItemId, 
                            true, GameTransactionContextType.mine, m_Mine.ItemData.m_itemId);

                        DropManager.Instance.EmitDrop(m_Mine.transform.position, drop);
                    }
                }

            }

        }
	}

    #region ITestScriptEntity impl

    public bool CallEvent(ComponentId componentIdentifier, UIEventId eventIdentifier, int itemId)
    {
        // Only the restore button can be driven by test scripts.
        if (componentIdentifier == ComponentId.ButtonRestore)
        {
            m_RestoreButton.SendMessage(eventIdentifier.GetStringValue());
            return true;
        }

        return false;
    }

    #endregion
}
