/*
 * Tracks how much of each resource the player gains over time, keeping one ResourceProductivity
 * per resource id in a shared dictionary. Init creates trackers for every resource item except
 * Glory. OnInstanceStart then subscribes to inventory additions and silver changes, which feed
 * amounts into the matching tracker and create one on first use. Every query, and the resume path
 * in OnPause, refreshes all trackers before reading them. Store and Restore save the trackers as a
 * list of dictionaries, each tagged with its resource id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ResourceProductivityManager : BaseManager, IStorable
{
	// Number of seconds in a collection interval.
	private const int INTERVAL_IN_SECONDS = 3600;

	// Maximum history intervals.
	private const int MAX_INTERVALS = 24;

	// Number of intervals used to compute a trend.
	private const int TREND_INTERVALS = 1;

	/// <summary>
	/// Trackers keyed by resource item id. Entries are created in Init and lazily by the two event
	/// handlers, and nothing here removes them.
	/// </summary>
	private Dictionary<int, ResourceProductivity> m_ResourceData = new Dictionary<int, ResourceProductivity>();

	public static ResourceProductivityManager Instance
	{
		get 
		{ 
			return GameManager.Instance != null ? GameManager.Instance.GetManager<ResourceProductivityManager>() : null; 
		}
	}

	public override void Init()
	{
	    base.Init();

		// Glory resources are left out here, so one only gets a tracker if an inventory add
		// creates it later.
		var resourceItems = PrefabData<ItemManager>.Instance.GetItems<ResourceItem>(true).Where(r => r.m_ResourceType != ResourceType.Glory);
		foreach (var resource in resourceItems)
		{
			var productivity = new ResourceProductivity(resource.m_itemId, MAX_INTERVALS, TREND_INTERVALS, INTERVAL_IN_SECONDS);
			m_ResourceData[resource.m_itemId] = productivity;
		}
	}

	public override void OnInstanceStart()
	{
		base.OnInstanceStart();

		// Amounts are recorded only from this subscription on; gains before instance start are not
		// counted.
		InventoryManager.Instance.OnItemAdd += OnInventoryItemAdd;
		PlayerProfileManager.Instance.OnSilverChange += OnSilverChanged;

	    RefreshResourceProductivities();
    }

    public override void OnPause(bool paused)
    {
        base.OnPause(paused);

        // Trackers are refreshed only when resuming (paused is false); pausing itself changes
        // nothing here.
        if(!paused)
            RefreshResourceProductivities();
    }

	private void OnInventoryItemAdd(InventorySlot slot, int amount)
	{
		// Non-resource items are ignored. A resource with no tracker, such as Glory, gets one on
		// its first add.
		if (slot.Item is ResourceItem) 
		{
			ResourceProductivity productivity;
			if(!m_ResourceData.TryGetValue(slot.ItemId, out productivity))
			{
				productivity = new ResourceProductivity(slot.ItemId, MAX_INTERVALS, TREND_INTERVALS, INTERVAL_IN_SECONDS);
				m_ResourceData[slot.ItemId] = productivity;
			}

			productivity.Refresh();
			productivity.AddResource(amount);
		}
	}

	private void OnSilverChanged(int silverDelta)
	{
		// Only count the increase of silver as productivity
		if (silverDelta > 0)
		{
			ResourceProductivity productivity;
			// Silver gains are recorded under the fixed resource id 701, which is created here on
			// the first gain if Init did not add it.
			if (!m_ResourceData.TryGetValue(701, out productivity))
			{
				productivity = new ResourceProductivity(701, MAX_INTERVALS, TREND_INTERVALS, INTERVAL_IN_SECONDS);
				m_ResourceData[701] = productivity;
			}

			productivity.Refresh();
			productivity.AddResource(silverDelta);
		}
	}

	public IEnumerable<IResourceProductivity> GetResourceProductivities()
	{
	    RefreshResourceProductivities();
		// Returns a new list, so callers can keep or change it without touching the dictionary.
		return new List<IResourceProductivity>(m_ResourceData.Values.Cast<IResourceProductivity>());
	}

    private void RefreshResourceProductivities()
	{
	    foreach (var resourceProductivity in m_ResourceData)
	        resourceProductivity.Value.Refresh();
	}

	/// <summary>
	/// Unknown ids give 0 rather than an error. GetResourceLastProductivity does the same, and
	/// GetTrend gives Trend.Equal.
	/// </summary>
	public int GetResourceProductivity(int resourceId)
	{
	    RefreshResourceProductivities();

		ResourceProductivity productivity;
		if (m_ResourceData.TryGetValue(resourceId, out productivity))
		{
			return productivity.GetProductivity();
		}

		return 0;
	}

    public int GetResourceLastProductivity(int resourceId)
    {
        RefreshResourceProductivities();

        ResourceProductivity productivity;
        if (m_ResourceData.TryGetValue(resourceId, out productivity))
        {
            return productivity.GetLastProductivity();
        }

        return 0;
    }

    public Trend GetTrend(int resourceId)
	{
	    RefreshResourceProductivities();

		ResourceProductivity productivity;
		if (m_ResourceData.TryGetValue(resourceId, out productivity))
		{
			return productivity.GetTrend();
		}

		return Trend.Equal;
	}

	#region IStorable Members

	public void Store(Dictionary<string, object> gameData)
	{
		var productivityDataList = new List<Dictionary<string, object>>();

		foreach (var resourceProductivity in m_ResourceData)
		{
			var productivityData = new Dictionary<string, object>();
			productivityData["resource_id"] = resourceProductivity.Key;
			resourceProductivity.Value.Store(productivityData);

			productivityDataList.Add(productivityData);
		}

		gameData["resource_productivities"] = productivityDataList;
	}

	public bool Restore(Dictionary<string, object> gameData)
	{
		try
		{
			// A missing key yields an empty list, so a save without this section restores nothing
			// and still returns true.
			var productivitiesData = gameData.GetList("resource_productivities", new List<object>());

			foreach (var productivityData in productivitiesData)
			{
				// An entry that is not a dictionary throws here. The catch logs it and returns
				// false, and entries already restored stay restored.
				var productivityDataDict = (Dictionary<string, object>)productivityData;
				var resourceId = productivityDataDict.GetInt("resource_id");
                if (resourceId == 0)
                {
                    Debug.Log("Resource Id shuld not be 0");
                    continue;
                }
				ResourceProductivity productivity;
				// Saved ids with no current tracker are dropped, not created.
				if (m_ResourceData.TryGetValue(resourceId, out productivity))
				{
					productivity.Restore(productivityDataDict);
				}
			}
		}
		catch (Exception e)
		{
			Debug.LogException(e);
			return false;
		}

		return true;
	}

	#endregion
}
