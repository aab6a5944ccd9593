/*
 * Fills one row of the resource list from an IResourceProductivity: the mine name and image,
 * building count, a productivity or production caption, the resource widget and one trend icon.
 * Initialize stores the source and names the GameObject, then InitMineInfo and InitResourceInfo
 * read the stored source, so both depend on Initialize having set it first.
 */
using System;
using Assets.Scripts.Common.Managers;
using UnityEngine;

public class UIMineResourceItem : MonoBehaviour
{
	public UILabel m_NameLabel;
	public UITexturePlus m_MineImage;
	public UIResourceItem m_ResourceItem;
	public GameObject m_TrendUpIcon;
	public GameObject m_TrendDownIcon;
	public GameObject m_TrendEqualIcon;
	public UILabel m_MineAmountLabel;
	public UILabel m_ResourceProductivityLabel;

	public GameObject m_MineImagePrefab;
	public ResourceToBuildingTextureMapper m_ResourceToImageMapper;
	public ResourceToItemIdMapper m_ResourceToItemIdMapper;
	public IdToLocalizationKey m_IdToLocalizationKeyMapper;
	/// <summary>
	/// Resource ids listed here get the "resource_production_label" caption; every other id gets
	/// "resource_productivity_label".
	/// </summary>
	public System.Collections.Generic.List<int> m_ResourceProductionID;

	private IResourceProductivity m_ResourceProductivity;

	public void Initialize(IResourceProductivity resource)
	{
		m_ResourceProductivity = resource;
		var item = PrefabData<ItemManager>.Instance.GetItem(m_ResourceProductivity.ResourceId);
		// Zero padding keeps the names the same width, so they order by sort index and then id;
		// sort index 12 and resource id 5003 give "0012_005003".
		gameObject.name = item.m_sortIndex.ToString("D4") + "_" + m_ResourceProductivity.ResourceId.ToString("D6");
		InitMineInfo();
		InitResourceInfo();
	}

	private void InitMineInfo()
	{
		string mineNameKey = m_IdToLocalizationKeyMapper.GetLocalizationKeyById(m_ResourceProductivity.ResourceId);
        // With no localization key mapped to the id, the name falls back to the item mapped from
        // the resource id, and to the literal "Unknown name" when that item is not found.
        if (string.IsNullOrEmpty(mineNameKey))
        {
            var matchingItem = PrefabData<ItemManager>.Instance.GetItem(m_ResourceToItemIdMapper.GetItemIdByResourceItemId(m_ResourceProductivity.ResourceId));
            if (matchingItem != null)
            {
                m_NameLabel.text = LocMan.GetStr(matchingItem.m_itemNameKey);
            }
            else
            {
                m_NameLabel.text = "Unknown name";
            }
        }
        else
        {
            m_NameLabel.text = LocMan.GetStr(mineNameKey);
        }
		// The texture depends on both the resource and a texture type derived from the current
		// location.
		string mineTextureName = m_ResourceToImageMapper.GetTextureNameByResourceItemId(
				m_ResourceProductivity.ResourceId,
				ResourceToBuidlingTexture.GetTextureTypeByLocationId(GameManager.LocationItemId));
		m_MineImage.TextureName = mineTextureName;
		m_MineAmountLabel.text = m_ResourceProductivity.GetBuildingAmount().ToString();
		if (m_ResourceProductionID.Contains(m_ResourceProductivity.ResourceId))
		{
			m_ResourceProductivityLabel.text = LocMan.GetStr("resource_production_label");
		}
		else
		{
			m_ResourceProductivityLabel.text = LocMan.GetStr("resource_productivity_label");
		}
	}

	private void InitResourceInfo()
	{
		m_ResourceItem.Init(m_ResourceProductivity.ResourceId, m_ResourceProductivity.GetProductivity(), true);

		// Init trend
		var trend = m_ResourceProductivity.GetTrend();
		// Exactly one icon is left active for Up, Down or Equal; any other value leaves the icons
		// as they were.
		switch (trend)
		{
			case Trend.Up:
				m_TrendUpIcon.SetActive(true);
				m_TrendDownIcon.SetActive(false);
				m_TrendEqualIcon.SetActive(false);
				break;
			
			case Trend.Down:
				m_TrendUpIcon.SetActive(false);
				m_TrendDownIcon.SetActive(true);
				m_TrendEqualIcon.SetActive(false);
				break;
			
			case Trend.Equal:
				m_TrendUpIcon.SetActive(false);
				m_TrendDownIcon.SetActive(false);
				m_TrendEqualIcon.SetActive(true);
				break;
		}
	}
}
