/*
 * Fills a transport row with name, amount, icon and rating, and names the GameObject with a sort
 * key; ids that do not resolve to a TransportItem give a blank row named "999".
 */
using UnityEngine;
using Assets.Scripts.Common.Managers;
using Drameren;

public class UIPlayerProfileTransportItem : MonoBehaviour 
{
	[SerializeField]
	private UILabel m_NameLabel;
	[SerializeField]
	private UIBaseImage m_TransportIcon;
	[SerializeField]
	private UILabel m_AmountLabel;
	[SerializeField]
	private UIEngineWindowRating m_Rating;
	
	public UILabel NameLabel
	{
		get
		{
			return m_NameLabel;
		}
	}
	public UIBaseImage TransportIcon
	{
		get
		{
			return m_TransportIcon;
		}
	}
	public UILabel AmountLabel
	{
		get
		{
			return m_AmountLabel;
		}
	}
	public UIEngineWindowRating Rating
	{
		get
		{
			return m_Rating;
		}
	}

	public void Initialize(PlayerProfileTransportInfo profile)
	{
		// The as cast yields null both for a missing item and for an item of another type.
		var transporItem = PrefabData<ItemManager>.Instance.GetItem(profile.TransportItemId) as TransportItem;
		if (transporItem != null)
		{
            gameObject.name = BuildName(profile, transporItem);
			NameLabel.text = LocMan.GetStr(transporItem.m_itemNameKey);
			AmountLabel.text = profile.Amount.ToString();
			TransportIcon.TextureId = profile.TransportItemId;
		    // The rating receives the profile level, the number of modification item ids and
		    // whether the inventory background is Gold.
		    Rating.SetValue(profile.Level, transporItem.m_ModificationItemIds.Length, transporItem.m_InventoryBack == ItemInventoryBack.Gold);
		}
		else
		{
		    gameObject.name = "999";
			NameLabel.text = string.Empty;
			AmountLabel.text = string.Empty;
			TransportIcon.TextureId = 0;
		    Rating.SetValue(0, 0, false);
		}
	}

    /// <summary>
    /// Concatenates a type code (01 train, 02 water, 03 air, 99 other), 1000 minus the sort index
    /// in four digits, the id in six digits and 100 minus the level in three digits, so higher sort
    /// indices and levels order first. Example: a train with sort index 10, id 1234 and level 3
    /// gives "010990001234097".
    /// </summary>
    private string BuildName(PlayerProfileTransportInfo profile, TransportItem item)
    {
        string result = string.Empty;
        if (item.m_transportType == TransportType.Train)
        {
            result += "01";
        }
        else if (item.m_transportType == TransportType.Water)
        {
            result += "02";
        }
        else if (item.m_transportType == TransportType.Air)
		{
		    result += "03";
		}
		else
		{
		    result += "99";
		}

	    result += (1000 - item.m_sortIndex).ToString("D4");
        result += profile.TransportItemId.ToString("D6");
        result += (100 - profile.Level).ToString("D3");

        return result;
    }
}
