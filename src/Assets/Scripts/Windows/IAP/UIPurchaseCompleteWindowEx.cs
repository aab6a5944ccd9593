/*
 * Shows the contents of a purchase reward one part per screen: gold first, then silver, then
 * experience, then each item in turn. OnOpened takes a ContextData, clones its Pay into m_Reward
 * and calls Refresh. Refresh displays the next non-empty part and zeroes or removes that part from
 * m_Reward. A click on either button calls CheckOrClose, which shows the next part while anything
 * is left and closes the window once m_Reward is empty.
 */
using System.Linq;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Окошко с наградой за покупку
/// </summary>
public class UIPurchaseCompleteWindowEx : UIBaseWindow
{
    #region InnerData
    /// <summary>
    /// Context that OnOpened expects; any other context, or null, closes the window straight away.
    /// </summary>
    public class ContextData
    {
        public Drameren.Pay m_Reward;
    }
    #endregion InnerData

    #region Buttons
    [SerializeField]
    UIBaseButton m_GetButton;
    [SerializeField]
    UIBaseButton m_CloseButton;
    #endregion

    #region Data
    [SerializeField]
    private Transform m_CharacterAnchor;
    [SerializeField]
    private UIResourceItem m_Item;
    [SerializeField]
    private UIBaseImage m_MainImage;
    [SerializeField]
    private Transform m_ScaleTransform;
    [SerializeField]
    private Transform m_NameTransform;
    [SerializeField]
    private Vector3 m_TransportNamePos;
    [SerializeField]
    private Vector3 m_BaseNamePos;
    #endregion Data

    private Drameren.Pay m_Reward;
    /// <summary>
    /// Scale tween of the part on screen, kept so Refresh can stop it before starting the next one.
    /// </summary>
    private Tweener m_Tweener;

    protected override void OnOpened(object context)
    {
        base.OnOpened(context);

        var contextData = context as ContextData;
        if (contextData == null)
        {
            Close();
            return;
        }

        // Refresh zeroes fields and trims the item list of this clone, not of the Pay held in
        // contextData.
        m_Reward = (Drameren.Pay)contextData.m_Reward.Clone();

        CharacterUtility.CreateCharacterFull(m_CharacterAnchor, 486);

        m_GetButton.OnButtonClick += OnGetButtonClick;
        m_CloseButton.OnButtonClick += OnCloseButtonClick;

        Refresh();
    }

    /// <summary>
    /// Both buttons share this path, so the close button also only advances to the next part while
    /// any part is left.
    /// </summary>
    private void OnCloseButtonClick(UIBaseControl obj)
    {
        CheckOrClose();
    }

    private void OnGetButtonClick(UIBaseControl obj)
    {
        CheckOrClose();
    }

    /// <summary>
    /// Надо ли показывать еще ресурсы
    /// </summary>
    private void CheckOrClose()
    {
        // This check comes before Refresh because Refresh has already removed the part on screen.
        // With 100 gold and one item, opening shows the gold, the first click shows the item and
        // the second click closes.
        if (m_Reward.IsEmpty())
        {
            Close();
        }
        else
        {
            Refresh();
        }
    }

    private void Refresh()
    {
        // A click during the 0.5 s scale-in would otherwise leave the old tween and the new one
        // driving the same transform.
        if (m_Tweener != null)
        {
            m_Tweener.Kill();
        }

        m_MainImage.gameObject.SetActive(false);
        m_Item.gameObject.SetActive(false);

        // Undoes the transport layout that a previous item may have set; the field may be
        // unassigned, so it is checked for null.
        if (m_NameTransform != null)
        {
            m_NameTransform.localPosition = m_BaseNamePos;
        }
        

        // Есть что-либо для показа?
        if (!m_Reward.IsEmpty())
        {
            // Each shown part grows from zero to full scale over 0.5 s.
            m_ScaleTransform.localScale = Vector3.zero;
            m_Tweener = m_ScaleTransform.SavedDOScale(Vector3.one, 0.5f).SetEase(Ease.InBounce);

            // The order is fixed: gold, silver, experience, then items. Each branch shows one
            // part, clears it and returns, so one call shows at most one part.
            if (m_Reward.m_RealMoney > 0)
            {
                // Покажем золото и забудем
                m_Item.gameObject.SetActive(true);
                m_Item.Init(UIResourceItem.GOLD, m_Reward.m_RealMoney);
                m_Reward.m_RealMoney = 0;
                return;
            }

            if (m_Reward.m_GameMoney > 0)
            {
                // Покажем серебро и забудем
                m_Item.gameObject.SetActive(true);
                m_Item.Init(UIResourceItem.SILVER, m_Reward.m_GameMoney);
                m_Reward.m_GameMoney = 0;
                return;
            }

            if (m_Reward.m_Experience > 0)
            {
                // Покажем опыт и забудем
                m_Item.gameObject.SetActive(true);
                m_Item.Init(UIResourceItem.EXPERIENCE, m_Reward.m_Experience);
                m_Reward.m_Experience = 0;
                return;
            }

            if (m_Reward.m_Items.Count() > 0)
            {
                // Покажем следующий предмет из списка
                var price = m_Reward.m_Items.FirstOrDefault();
                var item = PrefabData<ItemManager>.Instance.GetItem(price.m_ItemId);

                m_Item.Init(price.m_ItemId, price.m_Amount);
                // The amount label is shown only for stacks larger than one.
                m_Item.EnablePrice = price.m_Amount > 1;

                // A transport item is shown as the large image with the name moved to
                // m_TransportNamePos, and the small item widget stays hidden. Any other item uses
                // the widget.
                if (item != null && item is TransportItem)
                {
                    m_MainImage.gameObject.SetActive(true);
                    TransportItem transport = item as TransportItem;
                    m_MainImage.TextureId = transport.m_itemId;

                    if (m_NameTransform != null)
                    {
                        m_NameTransform.localPosition = m_TransportNamePos;
                    }
                }
                else
                {
                    m_Item.gameObject.SetActive(true);
                }

                // И забудем его
                var items = m_Reward.m_Items.ToList();
                // The shown entry is removed from a copy of the list, and the copy replaces
                // m_Items, so the next call picks the following item.
                items.Remove(price);
                m_Reward.m_Items = items;
                return;
            }
        }

    }
}
