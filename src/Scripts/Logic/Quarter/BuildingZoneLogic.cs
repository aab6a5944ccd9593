/*
 * Tracks whether a building zone is open for building, based on the city's level. The zone becomes
 * WaitForBuild once the city is at most one level below the zone item's level, and LevelRequiered
 * when it is within three. The constructor sets the initial state and subscribes to the city's
 * level updates, which call UpdateState(true) so that a newly opened zone raises OnZoneOpened.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

public class BuildingZoneLogic
{
    [NonSerialized]
    private BuildingZoneItem _item;
    [NonSerialized]
	private bool _isDisabled;

	public event Action<BuildingZoneLogic, BuildingZoneState> OnStateChanged;

	public event Action<BuildingZoneLogic, BuildingZoneState> OnZoneOpened;

    public BuildingZoneProfile Profile { get; private set; }

    public BuildingZoneState State
	{
        get
        {
			return m_state;
		}

		set	
		{
			// Raises OnStateChanged on every assignment, even when the value is unchanged.
			m_state = value;
			if (OnStateChanged != null) OnStateChanged(this, m_state);
		}
    }

    [NonSerialized]
    private BuildingZoneState m_state;
    [NonSerialized]
    private CityScreenLogic m_CityScreenLogic;

    public CityScreenLogic CityScreenLogic
    {
        get
        {
            return m_CityScreenLogic;
        }
    }

    /// <summary>
    /// For example, at city level 4 a zone of level 5 gives 4+1 ≥ 5, so WaitForBuild; level 7 gives
    /// 4+3 ≥ 7, so LevelRequiered; level 8 leaves the state at its default value.
    /// </summary>
    public BuildingZoneLogic(CityScreenLogic cityScreenLogic, BuildingZoneProfile profile)
	{
        Profile = profile;
		m_CityScreenLogic = cityScreenLogic;
        m_CityScreenLogic.OnUpdateCityLevel += OnUpdateCityLevel;
		if( m_CityScreenLogic.m_level + 1 >= m_item.m_itemLevel)
		{
			State = BuildingZoneState.WaitForBuild;
		}
        else if (m_CityScreenLogic.m_level + 3 >= m_item.m_itemLevel)
        {
            State = BuildingZoneState.LevelRequiered;
        }
	}

    private void OnDestroy()
    {
        if (CityScreenLogic != null)
        {
            CityScreenLogic.OnUpdateCityLevel -= OnUpdateCityLevel;
        }
    }

    public int m_itemId
    {
        get
        {
            return Profile.m_BuildingZoneItemId;
        }
    }

    public Vector3 m_position
    {
        get
        {
            return Profile.m_Position;
        }
        set
        {
            Profile.m_Position = value;
        }
    }

    public BuildingZoneItem m_item
    {
        get
        {
            if (_item == null)
            {
                _item = PrefabData<ItemManager>.Instance.GetItem(m_itemId) as BuildingZoneItem;
            }
            return _item;
        }
    }

    public bool m_isDisabled
    {
        get
        {
            return _isDisabled;
        }
        set
        {
            _isDisabled = value;
        }
    }

	public void UpdateState(bool fromCity = false)
	{
		// OnZoneOpened fires only for a city-driven update that actually moves the zone from
		// LevelRequiered to WaitForBuild; a zone already waiting is set again without that event.
		if (CityScreenLogic.m_level + 1 >= m_item.m_itemLevel)
		{
            if (State == BuildingZoneState.LevelRequiered || State == BuildingZoneState.WaitForBuild)
			{
                bool opened = State == BuildingZoneState.LevelRequiered;
                State = BuildingZoneState.WaitForBuild;
                if (fromCity && opened && OnZoneOpened != null) OnZoneOpened(this, BuildingZoneState.WaitForBuild);
            }
        }
        else if (CityScreenLogic.m_level + 3 >= m_item.m_itemLevel)
        {
			// When the city level no longer meets the open threshold but is within three, an open
			// zone drops back to LevelRequiered.
			if (State == BuildingZoneState.WaitForBuild)
			{
				State = BuildingZoneState.LevelRequiered;
			}
		}
	}

    private void OnUpdateCityLevel(CityScreenLogic obj, int level)
    {
        UpdateState(true);
    }
}
