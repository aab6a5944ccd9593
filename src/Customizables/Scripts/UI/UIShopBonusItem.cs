/*
 * Holds references for a bonus shop entry. OnButton ignores its argument and always shows the
 * localized default_error service message.
 */
using UnityEngine;
using SimpleJSON;

public class UIShopBonusItem : MonoBehaviour
{
    [SerializeField]
    private UIBaseButton m_button;

    [SerializeField]
    private UITexture m_itemImage;

    [SerializeField]
    private UITexture m_moneyImage;

    [SerializeField]
    private UILabel m_itemHeader;

    [SerializeField]
    private UILabel m_itemDate;

    [SerializeField]
    private UILabel m_itemCost;

    private int ItemId;

    private void OnButton(object data)
    {
        UiUtility.ShowServiceMessageLocalized("default_error");
    }
}
