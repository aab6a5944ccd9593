/*
 * Context for the crate opening window: the crate, the reward batches the window takes from the
 * front, and whether instant mode is on.
 */
using System.Collections.Generic;

public class CrateOpenWindowData
{
	public bool isInstantMode;

	public CrateItem crate;

	public List<List<ItemPrice>> allRewards;

	public CrateOpenWindowData()
	{
		allRewards = new List<List<ItemPrice>>();
		isInstantMode = false;
		crate = null;
	}

	public CrateOpenWindowData(CrateItem crateItem, List<List<ItemPrice>> allRewardsList, bool isInstantModeBool = false)
	{
		allRewards = allRewardsList;
		isInstantMode = isInstantModeBool;
		crate = crateItem;
	}
}
