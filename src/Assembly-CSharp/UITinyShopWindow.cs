/*
 * Shows a small purchase window for the resources a character needs. It lists each required
 * resource the player lacks enough of and that has a minishop item, lets each row be bought, and
 * closes once every row reports enough. Rows past the fourth start hidden and are swapped in as
 * visible rows are satisfied. Closing through the button, the background or loss of focus runs the
 * context's fail action; closing after every row is satisfied runs the continue action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Drameren;
using DG.Tweening;

public class UITinyShopWindow : UIBaseWindow
{
	/// <summary>
	/// Input from the opener: m_RequiredPay lists the needed items and amounts, and m_SearchObject
	/// is handed to every row.
	/// </summary>
	public sealed class Context
	{
		public int m_CharacterItemId;
		public Drameren.Pay m_RequiredPay;
		public Action m_ContinueAction;
		public Action m_FailAction;
        public System.Object m_SearchObject;
	}
	
	[SerializeField] private UISprite m_windowFrame;
	[SerializeField] private UIBaseButton m_closeButton;
    [SerializeField] private UIBaseButton m_screenPlane;
    [SerializeField] private UIBaseImage m_characterImage;
    [SerializeField] private UILabel m_characterName;
    [SerializeField] private UIAllignedGridPlus m_requestsGrid;

    private List<UITinyShopWindowItem> m_resourceViewItems = null;
    private List<UITinyShopWindowItem> m_hideResourceViewItems = null;
    /// <summary>
    /// Satisfied rows that have already been swapped out, so each row is replaced only once.
    /// </summary>
    private List<UITinyShopWindowItem> m_hideBoughtResourceViewItems = new List<UITinyShopWindowItem>();

    private int boughtResources;
	
	/// <summary>
	/// OnClosed uses this flag to decide which callback runs.
	/// </summary>
	private bool m_PlayerPurchasedRequiredResources;
	private Action m_SuccessAction;
	private Action m_FailAction;
    private System.Object m_SearchObject;

	protected override void OnOpened(object contextObj)
	{
		// Close handlers are attached before the context check, so the window can still be
		// dismissed without a context.
		m_closeButton.OnButtonClick += OnCloseButtonClicked;
        m_screenPlane.OnButtonClick += OnCloseButtonClicked;

		Context context = contextObj as Context;
		if (context == null)
		{
			return;
		}
		
		m_characterImage.TextureId = context.m_CharacterItemId;
		m_characterName.text = LocMan.GetStr(PrefabData<ItemManager>.Instance.GetItem(context.m_CharacterItemId).m_itemNameKey);

        m_SuccessAction = context.m_ContinueAction;
		m_FailAction = context.m_FailAction;
        m_SearchObject = context.m_SearchObject;

        FillRequestList(context.m_RequiredPay.m_Items.ToList());
    }

    protected override void OnClosed()
    {
        base.OnClosed();

        if (m_PlayerPurchasedRequiredResources)
        {
            if (m_SuccessAction != null)
            {
                m_SuccessAction();
            }
        }
        else
        {
            if (m_FailAction != null)
            {
                m_FailAction();
            }
        }
    }

    void OnCloseButtonClicked(UIBaseControl obj)
    {
        Close();
    }

    protected override void OnDefocused()
	{
		base.OnDefocused();
		// Losing focus counts as closing, which runs the fail action unless everything was bought.
		Close();
	}

    private void FillRequestList(List<ItemPrice> items)
    {
        // The grid is emptied and both lists are recreated, so each fill starts clean.
        Drameren.Tools.DestroyAllChildren(m_requestsGrid.gameObject);
        m_resourceViewItems = new List<UITinyShopWindowItem>();
        m_hideResourceViewItems = new List<UITinyShopWindowItem>();
        foreach (var worldResource in items)
        {
            BaseItem resourceItem = PrefabData<ItemManager>.Instance.GetItem(worldResource.m_ItemId);
			MinishopItem minishopItem = null;
			if (resourceItem != null)
			{
				minishopItem = PrefabData<ItemManager>.Instance.GetItem(resourceItem.m_MinishopItemId) as MinishopItem;
			}

            // A row is added only when the inventory holds less than the required amount and both
            // the resource and its minishop item exist.
            if (worldResource.m_Amount > InventoryManager.Instance.GetSlot(worldResource.m_ItemId).Amount
                && resourceItem != null
				&& minishopItem != null)
            {
                Vector3 calcScale = m_windowFrame.transform.localScale;
                // The frame widens by cellWidth - 50 for the second row and by the full cell width
                // for the third and fourth; with cellWidth 150 that is +100, +150, +150, and it
                // stops growing after four rows.
                if (m_resourceViewItems.Count > 0 && m_resourceViewItems.Count < 4)
                {
                    calcScale.x += m_resourceViewItems.Count == 1 ? (m_requestsGrid.cellWidth - 50) : m_requestsGrid.cellWidth;
                }
                m_windowFrame.transform.localScale = calcScale;

                UITinyShopWindowItem newItem = AddRequestItem(worldResource.m_ItemId, worldResource.m_Amount);
                if (newItem != null)
                {
                    m_resourceViewItems.Add(newItem);
                    newItem.OnStateChanged += RefreshResourceInfo;
                    // From the fifth row on, rows start hidden and wait in
                    // m_hideResourceViewItems.
                    if (m_resourceViewItems.Count > 4)
                    {
                        m_hideResourceViewItems.Add(newItem);
                        newItem.gameObject.SetActive(false);
                    }
                }
            }
        }

        m_requestsGrid.Reposition();
    }

    private void RefreshResourceInfo(UITinyShopWindowItem obj)
    {
        if (m_resourceViewItems != null)
        {
            // The count is rebuilt from zero on each row change.
            boughtResources = 0;

            foreach (var viewItem in m_resourceViewItems)
            {
                if (viewItem.m_isResourceEnough)
                {
                    boughtResources += 1;
                    // A satisfied visible row is swapped only while hidden rows remain, and only
                    // once.
                    if (viewItem.gameObject.activeSelf
                        && m_hideResourceViewItems.Count > 0
                        && !m_hideBoughtResourceViewItems.Contains(viewItem))
                    {
                        var hideObj = viewItem.gameObject;
                        var showObj = m_hideResourceViewItems[0].gameObject;
                        // The row slides down to y -288 over 0.5 s; then the next hidden row takes
                        // its place and rises to y 0.
                        var endHideObjPos = new Vector3(hideObj.transform.localPosition.x, -288, hideObj.transform.localPosition.z);

                        TweenerExtentions.SavedDOLocalMove(hideObj.transform, endHideObjPos, 0.5f)
                            .OnComplete(() =>
                            {
                                showObj.transform.localPosition = hideObj.transform.localPosition;
                                showObj.SetActive(true);
                                hideObj.SetActive(false);

                                var endShowObjPos = new Vector3(showObj.transform.localPosition.x, 0, showObj.transform.localPosition.z);
                                TweenerExtentions.SavedDOLocalMove(showObj, endShowObjPos, 0.5f).SetEase(Ease.Linear);
                            });

                        m_hideBoughtResourceViewItems.Add(viewItem);
                        // The queue advances immediately rather than when the tween ends, so
                        // several rows satisfied in one pass take successive hidden rows.
                        m_hideResourceViewItems.RemoveAt(0);
                    }
                }
            }

            // With every row satisfied, the flag is set before Close so OnClosed runs the continue
            // action.
            if (boughtResources == m_resourceViewItems.Count)
            {
                foreach (var viewItem in m_resourceViewItems)
                {
                    viewItem.ClearPanel();
                }

                m_PlayerPurchasedRequiredResources = true;
                this.Close();
            }
        }
    }

	private UITinyShopWindowItem AddRequestItem(int resourseId, int requestedAmount)
	{
		// Each row is a new instance of the prefab under the grid; the method returns null when
		// the prefab lacks the row component.
		GameObject prefab = DynamicContentProvider.Load("Prefabs/GUI/Windows/GridItems/TinyShopWindowItem") as GameObject;
		GameObject item = Drameren.Tools.Instantiate(prefab, m_requestsGrid.gameObject);

		UITinyShopWindowItem uItem = item.GetComponent<UITinyShopWindowItem>();
		if (uItem == null)
		{
			return null;
		}
		
        uItem.Init(resourseId, requestedAmount, this, m_SearchObject);

		return uItem;
	}
}
