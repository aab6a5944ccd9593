/*
 * Collection definition: items to collect and prerequisites as id and amount pairs, plus
 * experience, money, item and container rewards; Type stays Unknown.
 */
using UnityEngine;
using System;

[System.Serializable]
public class CollectionItem : BaseItem
{
    public int m_rewardExperience;
    public int m_rewardMoneyGame;
    public int m_rewardMoneyReal;
	public ItemPrice[] m_collectionItems; //id, amount
    public ItemPrice[] m_prerequisiteItems; //id, amount
    public ItemPrice[] m_rewardItems;//id, amount
    public RewardContainer m_completeRewards;
}
