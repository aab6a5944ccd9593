/*
 * Lists a contract's rewards as icon-and-count entries: money, experience, items and city
 * reputation. Refresh clears both grids, then picks the one with or without the drop panel
 * depending on whether the contract has any available completion rewards. It fills that grid and
 * asks it to reposition. Counts take the highlight color when the matching reward factor is above
 * 1. The drop button opens the contract info window for the contract given to the last Refresh.
 */
using Drameren;
using UnityEngine;

public class UIContractRewardInfo : MonoBehaviour
{
    public UIContractResourceItem m_ResourceItemPrefab;
    public GameObject m_PanelWithDrop;
    public GameObject m_PanelWithoutDrop;
    public UIGridPlus m_ResourceListWithDrop;
    public UIGridPlus m_ResourceListWithoutDrop;
    public UIBaseButton m_DropButton;

    public Color m_HighlightColor = new Color(0.30588236f, 0.4509804f, 0);
    public Color m_NormalColor = new Color(0.09803922f, 0.17254902f, 0.09411765f);

    private Contract m_contract;

    /// <summary>
    /// The drop button is optional in the prefab, so its click is wired only when one is assigned.
    /// </summary>
    protected virtual void Awake()
    {
        if (m_DropButton != null)
        {
            m_DropButton.OnButtonClick += HandleOnButtonClick;
        }
    }

    public void Refresh(Contract contract)
    {
        m_contract = contract;

        // Both grids are cleared, not just the one about to be filled, so switching between
        // layouts leaves no old entries behind.
        Tools.DestroyAllChildren(m_ResourceListWithDrop.transform);
        Tools.DestroyAllChildren(m_ResourceListWithoutDrop.transform);

        var reward = contract.GetFixedReward();
        // A quarter fixed-reward factor above 1, such as 1.5, highlights the money count and
        // resource item counts; a factor of exactly 1 does not.
        var isHighlight = contract.Factors.QuarterFixedRewardFactor > 1f;

        UIGridPlus targetPanel = null;
        if (!contract.ItemData.m_completeRewards.ContainsAnyAvailable())
        {
            targetPanel = m_ResourceListWithoutDrop;
            m_PanelWithDrop.SetActive(false);
            m_PanelWithoutDrop.SetActive(true);
        }
        else
        {
            targetPanel = m_ResourceListWithDrop;
            m_PanelWithDrop.SetActive(true);
            m_PanelWithoutDrop.SetActive(false);
        }

        if (reward.m_GameMoney > 0)
        {
            var res = Tools.Instantiate(m_ResourceItemPrefab.gameObject, targetPanel.transform).GetComponent<UIContractResourceItem>();
            res.ResourceIcon.TextureId = (int)UiTextureId.SilverDollar;
            res.ResourceCount.text = reward.m_GameMoney.ToString();
            res.ResourceCount.color = isHighlight ? m_HighlightColor : m_NormalColor;
        }

        // The experience count's color is not set here, so it keeps the prefab's color.
        if (reward.m_Experience > 0)
        {
            var res = Tools.Instantiate(m_ResourceItemPrefab.gameObject, targetPanel.transform).GetComponent<UIContractResourceItem>();
            res.ResourceIcon.TextureId = (int)UiTextureId.Experience;
            res.ResourceCount.text = reward.m_Experience.ToString();
        }

        ItemManager itemManager = PrefabData<ItemManager>.Instance;

        foreach (var itemPrice in reward.m_Items)
        {
            var res = Tools.Instantiate(m_ResourceItemPrefab.gameObject, targetPanel.transform).GetComponent<UIContractResourceItem>();
            res.ResourceIcon.TextureId = itemPrice.m_ItemId;
            res.ResourceCount.text = itemPrice.m_Amount.ToString();

            // Under a boosted factor, only items that the item manager returns as ResourceItem are
            // highlighted; all other items get the normal color.
            if (isHighlight)
            {
                var rewardIsResourceItem = (itemManager.GetItem(itemPrice.m_ItemId) is ResourceItem);
                res.ResourceCount.color = rewardIsResourceItem ? m_HighlightColor : m_NormalColor;
            }
            else
            {
                res.ResourceCount.color = m_NormalColor;
            }
        }

        CityReputation reputationReward = contract.GetReputationReward();

        // Reputation is shown only for a positive amount. It is highlighted by the result
        // reputation factor rather than the fixed-reward factor.
        if(reputationReward != null && reputationReward.Amount > 0)
        {
            var res = Tools.Instantiate(m_ResourceItemPrefab.gameObject, targetPanel.transform).GetComponent<UIContractResourceItem>();
            res.ResourceIcon.TextureId = (int)UiTextureId.CityReputation;
            res.ResourceCount.text = reputationReward.Amount.ToString();

            var reputationRewardIsFactored = (contract.Factors.GetResultReputationFactor() > 1f);
            res.ResourceCount.color = reputationRewardIsFactored ? m_HighlightColor : m_NormalColor;
        }

        targetPanel.repositionNow = true;
    }

    /// <summary>
    /// Does nothing until Refresh has stored a contract.
    /// </summary>
    private void HandleOnButtonClick(UIBaseControl obj)
    {
        if (m_contract != null)
        {
            WindowsManager.Instance.OpenWindow(UiWindowTypeEnum.UIContractInfoWindow, this.m_contract.ItemData, false);
        }
    }
}
