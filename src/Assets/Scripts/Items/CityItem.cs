/*
 * City item data: linked CityItem ids in m_routes, a table of reputation levels each with game and
 * real money prices, and the m_VisualOnly flag.
 */
using System;

[Serializable]
public class CityItem : BaseItem
{
    [Serializable]
    public class ReputationLevel
    {
        [UnityEngine.SerializeField]
        public int m_level;
        [UnityEngine.SerializeField]
        public int m_reputation;
        [UnityEngine.SerializeField]
        public int m_priceMoneyGame;
        [UnityEngine.SerializeField]
        public int m_priceMoneyReal;
    }

	public int[] m_routes = new int[]{}; // ids of CityItem
	[UnityEngine.SerializeField]
	public ReputationLevel[] m_reputationLevels;
    public bool m_VisualOnly;
	
	public override BaseItem.ItemType Type{get{return ItemType.City;}}
}
