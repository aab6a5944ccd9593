/*
 * Lists the contents of a Pay as resource entries and makes the window taller to fit them.
 * OnOpened adds one entry for each non-zero silver, gold and experience amount and one for each
 * item, counts the entries, grows the background by whole grid rows and flags the grid to
 * reposition. The action and close buttons both just close the window, and OnClosed removes both
 * handlers.
 */
using UnityEngine;

using Drameren;

public class UIExtraFeeWindow : UIBaseWindow
{
    #region Private members
    [SerializeField]
    private UIBaseButton m_ActionButton;
    [SerializeField]
    private UIBaseButton m_CloseButton;
    [SerializeField]
    private UIGridPlus m_Grid;
    [SerializeField]
    private UIResourceItem m_ResourceItemPrefab;

    [SerializeField]
    private GameObject m_scaleObject;

    [SerializeField]
    private UIResizer[] m_resizers;
    #endregion

    #region Public Types
    public class ContextData
    {
        /// <summary>
        /// The amounts to display; currency and experience fields that are zero produce no entry.
        /// </summary>
        public Pay result;
    }
    #endregion

    #region Unity Callbacks
    protected override void OnOpened(object baseContext)
    {
        base.OnOpened(baseContext);

        // Both buttons share the close handler, so the action button only closes the window.
        m_ActionButton.OnButtonClick += OnCloseButtonClicked;
        m_CloseButton.OnButtonClick += OnCloseButtonClicked;
        
        var contextData = baseContext as ContextData;
        // Counts every entry added below and drives the row calculation.
        float collectionCount = 0;
        
        if (contextData != null)
        { 
            if(contextData.result.m_GameMoney != 0)
            {
                UIResourceItem moneyTemplate = Instantiate(m_ResourceItemPrefab);
                moneyTemplate.transform.parent = m_Grid.transform;
                moneyTemplate.transform.localPosition = Vector3.zero;

                moneyTemplate.Init(UIResourceItem.SILVER, contextData.result.m_GameMoney, true);
                moneyTemplate.EnableLack = false;

                collectionCount++;
            }

            if (contextData.result.m_RealMoney != 0)
            {
                UIResourceItem moneyTemplate = Instantiate(m_ResourceItemPrefab);
                moneyTemplate.transform.parent = m_Grid.transform;
                moneyTemplate.transform.localPosition = Vector3.zero;

                moneyTemplate.Init(UIResourceItem.GOLD, contextData.result.m_RealMoney, true);
                moneyTemplate.EnableLack = false;

                collectionCount++;
            }

            if (contextData.result.m_Experience != 0)
            {
                UIResourceItem moneyTemplate = Instantiate(m_ResourceItemPrefab);
                moneyTemplate.transform.parent = m_Grid.transform;
                moneyTemplate.transform.localPosition = Vector3.zero;

                moneyTemplate.Init(UIResourceItem.EXPERIENCE, contextData.result.m_Experience, true);
                moneyTemplate.EnableLack = false;
                
                collectionCount++;
            }

            foreach (var item in contextData.result.m_Items)
            {
                UIResourceItem troyaEquivalent = Instantiate(m_ResourceItemPrefab);
                troyaEquivalent.transform.parent = m_Grid.transform;
                troyaEquivalent.transform.localPosition = Vector3.zero;

                // Items use their own item ids, whereas the currencies above use the
                // UIResourceItem constants.
                troyaEquivalent.Init(item.m_ItemId, item.m_Amount, true);
                troyaEquivalent.EnableLack = false;
                
                collectionCount++;
            }
        }
        // Adds one cellHeight for each row beyond the first. With maxPerLine 4 and 9 entries, the
        // count goes 9, 5, 1, -3, which gives two extra rows. The maxPerLine check stops the loop
        // from running forever when it is zero, and with four entries or fewer the scale is left
        // alone.
        if (collectionCount > m_Grid.maxPerLine && m_Grid.maxPerLine > 0)
        {
            float finalHeight = 0;
            collectionCount -= m_Grid.maxPerLine;
            while (collectionCount > 0)
            {
                collectionCount -= m_Grid.maxPerLine;
                finalHeight += m_Grid.cellHeight;
            }
            m_scaleObject.transform.localScale = new Vector3(m_scaleObject.transform.localScale.x, m_scaleObject.transform.localScale.y + finalHeight, m_scaleObject.transform.localScale.z);
            foreach (var item in m_resizers)
            {
                item.UpdateSize();
            }
        }
        // Flags the grid to lay out the newly parented entries.
        m_Grid.repositionNow = true;
    }

    protected override void OnClosed()
    {
        m_ActionButton.OnButtonClick -= OnCloseButtonClicked;
        m_CloseButton.OnButtonClick -= OnCloseButtonClicked;

        base.OnClosed();
    }
    #endregion

    #region Event Handlers
    private void OnCloseButtonClicked(UIBaseControl sender)
    {
        Close();
    }
    #endregion
}
