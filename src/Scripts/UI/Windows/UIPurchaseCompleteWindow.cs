/*
 * Shows what a completed purchase granted: silver, gold, experience and items, as resource entries
 * in a draggable grid, with caption and message text taken from the context. Opening stores the
 * ContextData, hooks the scroll arrows, builds the entries, binds the close and OK buttons to
 * Close and plays a sound. With fewer than four entries the arrows are hidden and dragging is
 * disabled.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIPurchaseCompleteWindow : UIBaseWindow
{
    public class ContextData
    {
        public string m_WindowCaptionText;
        public string m_MessageText;
        public int m_priceGame;
        public int m_priceReal;
        public int m_Experience;
        /// <summary>
        /// Starts as an empty list, so callers can add items directly and Count is always readable.
        /// </summary>
        public List<ItemPrice> m_Items = new List<ItemPrice>();

        /// <summary>
        /// True when no currency, experience or items are set; caption and message are ignored. A
        /// list holding only zero-amount items still makes this false, although Refresh shows none
        /// of them.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return
                    m_priceGame == 0 &&
                    m_priceReal == 0 &&
                    m_Items.Count == 0 &&
                    m_Experience == 0;
            }
        }
    }

    #region Inspector

    [SerializeField]
    private UIResourceItem m_ResourceItemPrefab;

    [SerializeField]
    private UIGridPlus m_ResourceGrid;

    [SerializeField]
    private UIBaseButton m_CloseButton;

    [SerializeField]
    private UIBaseButton m_OkButton;

    [SerializeField]
    private UIWindowCaption m_WindowCaption;

    [SerializeField]
    private UILabel m_MessageLabel;

    [SerializeField]
    private UIBaseButton m_GridLeftButton;

    [SerializeField]
    private UIBaseButton m_GridRightButton;

    [SerializeField]
    private UIDraggablePanel m_DraggablePanel;

    #endregion

    #region UIBaseWindow

    protected override void OnOpened(object baseContext)
    {
        base.OnOpened(baseContext);

        // Must be a ContextData, because Refresh reads its fields without a null check.
        m_ContextData = baseContext as ContextData;

        m_GridLeftButton.OnButtonClick += OnScrollLeft;
        m_GridRightButton.OnButtonClick += OnScrollRight;

        Refresh();

        m_CloseButton.OnButtonClick += OnCloseButtonClicked;
        m_OkButton.OnButtonClick += OnCloseButtonClicked;
        SoundManager.Instance.PlaySound("sfx_014");
    }

    #endregion

    #region Private methods

    private ContextData m_ContextData;

    /// <summary>
    /// Scrolls by a fixed step, negative for left and positive for right, and hides the resource
    /// info popup.
    /// </summary>
    private void OnScrollLeft(UIBaseControl obj)
    {
        if (m_DraggablePanel != null)
        {
            m_DraggablePanel.Scroll(-1.5f);
        }
        UIResourceInfo.ResourceInfo.Hide();
    }

    private void OnScrollRight(UIBaseControl obj)
    {
        if (m_DraggablePanel != null)
        {
            m_DraggablePanel.Scroll(1.5f);
        }
        UIResourceInfo.ResourceInfo.Hide();
    }

    private void OnCloseButtonClicked(UIBaseControl sender)
    {
        Close();
    }

    /// <summary>
    /// Builds entries in the order silver, gold, experience, then items. Each one is added only for
    /// a positive amount, and resourceCount counts exactly what was added.
    /// </summary>
    private void Refresh()
    {
        for (int i = 0; i < m_ResourcesItems.Count; ++i)
        {
            Destroy(m_ResourcesItems[i].gameObject);
        }
        m_ResourcesItems.Clear();

        int resourceCount = 0;

        if (m_ContextData.m_priceGame > 0)
        {
            UIResourceItem resourceItem = CreateResourceItem();
            resourceItem.name = "01_Silver";
            resourceItem.Init(UIResourceItem.SILVER, m_ContextData.m_priceGame, true);
            resourceCount++;
        }

        if (m_ContextData.m_priceReal > 0)
        {
            UIResourceItem resourceItem = CreateResourceItem();
            resourceItem.name = "00_Gold";
            resourceItem.Init(UIResourceItem.GOLD, m_ContextData.m_priceReal, true);
            resourceCount++;
        }

        if(m_ContextData.m_Experience > 0)
        {
            UIResourceItem resourceItem = CreateResourceItem();
            resourceItem.name = "02_Exp";
            resourceItem.Init(UIResourceItem.EXPERIENCE, m_ContextData.m_Experience, true);
            resourceCount++;
        }

        for (int i = 0; i < m_ContextData.m_Items.Count; ++i)
        {
            if (m_ContextData.m_Items[i].m_Amount > 0)
            {
                UIResourceItem resourceItem = CreateResourceItem();
                resourceItem.name = "02_Item";
                resourceItem.Init(m_ContextData.m_Items[i].m_ItemId, m_ContextData.m_Items[i].m_Amount, true);

                // An amount of exactly 1 turns off the entry's price display.
                if (m_ContextData.m_Items[i].m_Amount == 1)
                {
                    resourceItem.EnablePrice = false;
                }
                resourceCount++;
            }
        }

        // Example: silver, gold and one item give 3, so the arrows are hidden and dragging is off;
        // a fourth entry keeps them.
        if (resourceCount < 4)
        {
            m_GridLeftButton.gameObject.SetActive(false);
            m_GridRightButton.gameObject.SetActive(false);
            m_DraggablePanel.enabled = false;
        }

        // Caption and message are set only when their references are assigned, using Unity's
        // implicit bool.
        if (m_WindowCaption)
        {
            m_WindowCaption.text = m_ContextData.m_WindowCaptionText;
        }

        if (m_MessageLabel)
        {
            m_MessageLabel.text = m_ContextData.m_MessageText;
        }
    }

    #endregion

    #region Resources

    private List<UIResourceItem> m_ResourcesItems = new List<UIResourceItem>();

    #endregion

    #region Builders

    /// <summary>
    /// Parents the entry under the grid with a reset local transform, turns lack display off and
    /// registers the entry in m_ResourcesItems.
    /// </summary>
    private UIResourceItem CreateResourceItem()
    {
        UIResourceItem newObject = Instantiate(m_ResourceItemPrefab) as UIResourceItem;
        newObject.transform.parent = m_ResourceGrid.transform;
        newObject.transform.localPosition = Vector3.zero;
        newObject.transform.localScale = Vector3.one;
        newObject.EnableLack = false;

        // A UIDragPanelContents on the first child button sends drags that start on that button to
        // m_DraggablePanel, so the grid still scrolls from there.
        var button = newObject.GetComponentInChildren<UIBaseButton>();
        if (button != null)
        {
            button.gameObject.AddComponent<UIDragPanelContents>();
            button.GetComponent<UIDragPanelContents>().draggablePanel = m_DraggablePanel;
        }

        m_ResourcesItems.Add(newObject);
        return newObject;
    }

    #endregion
}
