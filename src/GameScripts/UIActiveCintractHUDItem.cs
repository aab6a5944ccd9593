/*
 * Shows one contract's localized name once bound, and each frame rewrites its remaining time, read
 * as seconds, in hours, minutes and seconds.
 */
using System;

using UnityEngine;

using Drameren;

public class UIActiveCintractHUDItem : MonoBehaviour {
	public UILabel m_timeLabel;
	public UILabel m_contractName;

	public Contract Contract {get; private set;}
	
	public void BindContract(Contract contract)
	{
		Contract = contract;
		if(m_contractName != null)
		{
			m_contractName.text = LocMan.GetStr(Contract.ItemData.m_itemNameKey);
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (Contract != null && m_timeLabel != null)
		{
			m_timeLabel.text = Tools.GetHHMMSStime(TimeSpan.FromSeconds(Contract.RemainingTime));
		}
	}
}
