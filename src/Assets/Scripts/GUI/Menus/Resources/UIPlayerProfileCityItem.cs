/*
 * Fills a city tile from a PlayerProfileCityInfo with its level, quarter count, localized name and
 * top and bottom sprites, then names the GameObject for ordering.
 */
using UnityEngine;
using Assets.Scripts.Common.Managers;

public class UIPlayerProfileCityItem : MonoBehaviour 
{
	public UILabel m_CityLevel;
    public UISprite m_CityLevelBack;
	public UILabel m_QuarterAmount;
	public UILabel m_CityName;
	public tk2dSprite m_BottomSprite;
	public tk2dSprite m_TopSprite;

	private PlayerProfileCityInfo m_CityInfo;

	public void Initialize(PlayerProfileCityInfo cityInfo)
	{
		m_CityInfo = cityInfo;
		var item = PrefabData<ItemManager>.Instance.GetItem(m_CityInfo.CityItemId);
		m_CityLevel.text = m_CityInfo.CityLevel.ToString();
		m_QuarterAmount.text = LocMan.GetStrFormat("quarter_amount_label", m_CityInfo.QuarterAmount);
		m_CityName.text = LocMan.GetStr(item.m_itemNameKey);
		int imageId = ImageManager.Instance.ResolveId(m_CityInfo.CityItemId);
		// Sprite names come from the resolved image id, so an id of 1234 gives "001234_bottom" and
		// "001234_top".
		m_BottomSprite.SetSprite(imageId.ToString("D6") + "_bottom");
		m_TopSprite.SetSprite(imageId.ToString("D6") + "_top");
		// Unbuilt cities are drawn at half alpha with the level, its background and the quarter
		// count hidden; the built branch shows those widgets again but leaves the sprite colours
		// as they are.
		if (!m_CityInfo.IsBuilded)
		{
		    m_BottomSprite.color = new Color(1, 1, 1, 0.5f);
            m_TopSprite.color = new Color(1, 1, 1, 0.5f);
		    m_CityLevel.gameObject.SetActive(false);
            m_CityLevelBack.gameObject.SetActive(false);
		    m_QuarterAmount.gameObject.SetActive(false);
		}
		else
		{
            m_CityLevel.gameObject.SetActive(true);
            m_CityLevelBack.gameObject.SetActive(true);
            m_QuarterAmount.gameObject.SetActive(true);
		}
		// The "0" or "1" prefix puts built cities ahead of unbuilt ones in name order; a built
		// city with sort index 7 and id 300 becomes "0_0007_000300".
		gameObject.name = (m_CityInfo.IsBuilded ? "0" : "1") + "_"  + item.m_sortIndex.ToString("D4") + "_" + m_CityInfo.CityItemId.ToString("D6");
	}
}
