/*
 * Shows a contract's reward icon and a countdown on an inventory panel. SetContract picks the icon
 * once, and Update rewrites the time label only when the remaining time changes.
 */
using UnityEngine;

public class UIInventoryItemContractInfo : MonoBehaviour
{
    #region SERIALIZABLE FIELDS

    public UIBaseImagePlus m_ContractResourceIcon;
    public UILabel m_ContractTimeLabel;

    #endregion

    #region PRIVATE FIELDS
    private Contract m_Contract;
    private float m_LastRemainingTime;

    #endregion

    #region PUBLIC METHODS

    /// <summary>
    /// The contract must be non-null. The icon comes from the first reward item; failing that, a
    /// fixed texture id is used when game money is rewarded; otherwise the icon is hidden.
    /// </summary>
    public void SetContract(Contract contract)
    {
        m_Contract = contract;

        if (m_Contract.ItemData.m_rewardItems.Length > 0)
        {
            m_ContractResourceIcon.gameObject.SetActive(true);
            m_ContractResourceIcon.TextureId = m_Contract.ItemData.m_rewardItems[0].m_ItemId;
        }
        else if (m_Contract.ItemData.m_rewardMoneyGame > 0)
        {
            m_ContractResourceIcon.gameObject.SetActive(true);
            m_ContractResourceIcon.TextureId = 900004;
        }
        else
        {
            m_ContractResourceIcon.gameObject.SetActive(false);
        }
    }

    #endregion

    #region MONOBEHAVIOR METHODS

    /// <summary>
    /// With no contract the time counts as 0. Because m_LastRemainingTime starts at 0, a remaining
    /// time of 0 on the first frame leaves the label unwritten.
    /// </summary>
    private void Update()
    {
        float remainingTime = (m_Contract != null) ? m_Contract.RemainingTime : 0;

        if (m_LastRemainingTime != remainingTime)
        {
            m_LastRemainingTime = remainingTime;
            m_ContractTimeLabel.text = Drameren.Tools.GetHHMMSStime(remainingTime);
        }
    }

    #endregion
}
