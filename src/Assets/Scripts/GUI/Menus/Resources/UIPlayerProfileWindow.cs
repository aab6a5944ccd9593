/*
 * Profile window with a header and three tabbed grids for resources, transport and cities, all
 * filled from the IPlayerProfilePublic passed as context. OnOpened hooks the close button and tab
 * checkboxes, shows the resources panel and initializes the header. If the profile is ready it
 * fills the grids at once; otherwise it shows the loading panel and calls Initialize from the
 * profile's OnUpdateSuccess event. Initialize refreshes the header and swaps the loading panel for
 * the resources panel. It then builds each grid by instantiating one prefab per entry and
 * repositioning.
 */
using System.Collections.Generic;
using Assets.Scripts.Common.Managers;
using Assets.Scripts.Ftue;
using UnityEngine;

public class UIPlayerProfileWindow : UIBaseWindow
{
	public UIBaseButton m_CloseButton;

	public UIPlayerProfileHeader m_Header;
	public GameObject m_LoadingPanel;

	public GameObject m_ButtonsGrid;

	public GameObject m_Resources;
	public UIAllignedGridPlus m_ResourcesList;
    public UIDraggablePanel m_ResourcesDraggablePanel;

	public GameObject m_Transport;
	public UIAllignedGridPlus m_TransportList;
    public UIDraggablePanel m_TransportDraggablePanel;

	public GameObject m_Cities;
	public UIAllignedGridPlus m_CitiesList;
    public UIDraggablePanel m_CitiesDraggablePanel;

	public GameObject m_UIResourceProductivityPrefab;
	public GameObject m_TransportItemPrefab;
	public GameObject m_CityItemPrefab;

	public UICheckbox m_ResourcesTab;
	public UICheckbox m_TransportTab;
	public UICheckbox m_CitiesTab;

	private IPlayerProfilePublic m_PlayerProfile;
  
	private IEnumerable<IResourceProductivity> m_ResourceProductivities;
    private IEnumerable<PlayerProfileTransportInfo> m_TransportInfos;
    private IEnumerable<PlayerProfileCityInfo> m_CityInfos;

  	protected override void OnOpened(object context)
    {
        // The context must be an IPlayerProfilePublic; anything else leaves this null, and the
        // member accesses that follow fail.
        m_PlayerProfile = context as IPlayerProfilePublic;

        m_CloseButton.OnButtonClick += OnCloseButtonClick;
		m_ResourcesTab.onStateChange += OnResourcesTabStateChnaged;
		m_TransportTab.onStateChange += OnTransportTabStateChnaged;
		m_CitiesTab.onStateChange += OnCitiesTabStateChnaged;

		m_Resources.gameObject.SetActive(true);
		m_Transport.SetActive(false);
        m_Cities.SetActive(false);
		m_Header.Initialize(m_PlayerProfile);

        if (m_PlayerProfile.ProfileIsReady)
		{
			Initialize();
		}
		else
		{
			m_ButtonsGrid.SetActive(false);
			m_LoadingPanel.SetActive(true);
			m_Resources.SetActive(false);
			m_Transport.SetActive(false);
            m_Cities.SetActive(false);
            // Initialize runs whenever the profile raises OnUpdateSuccess, which is what ends the
            // loading state.
            m_PlayerProfile.OnUpdateSuccess += () =>
            {
            	Initialize();
            };
		}
    }

	private void Initialize()
	{
		// The header is refreshed here because OnOpened may have drawn it before the profile data
		// arrived.
		m_Header.Refresh();
		m_ButtonsGrid.SetActive(true);
		m_LoadingPanel.SetActive(false);
		m_Resources.SetActive(true);
		InitResourceProductivities();
		InitTransport();
        InitCities();
	}

    private void OnCloseButtonClick(UIBaseControl obj)
    {
        Close();
    }

	private void OnResourcesTabStateChnaged(bool state)
	{
		// Only a checked tab changes panels; an unchecked event is ignored, and each handler
		// leaves exactly one panel shown.
		if (state)
		{
			m_Resources.SetActive(true);
			m_Transport.SetActive(false);
            m_Cities.SetActive(false);
		}
	}

	private void OnTransportTabStateChnaged(bool state)
	{
		if (state)
		{
			m_Resources.SetActive(false);
			m_Transport.SetActive(true);
            m_Cities.SetActive(false);
		}
	}

    private void OnCitiesTabStateChnaged(bool state)
    {
        if (state)
        {
            m_Resources.SetActive(false);
            m_Transport.SetActive(false);
            m_Cities.SetActive(true);
        }
    }

	private void InitResourceProductivities()
	{
		m_ResourceProductivities = m_PlayerProfile.GetResourceProductivities();
		foreach (var item in m_ResourceProductivities)
		{
            var matchingItem = PrefabData<ItemManager>.Instance.GetItem(item.ResourceId);
            // A resource gets a row only when its item exists and passes
            // CheckUnlockLocation(null); others are skipped.
            if (matchingItem != null && matchingItem.CheckUnlockLocation(null))
            {
			    var go = (GameObject)Instantiate(m_UIResourceProductivityPrefab);
			    // The parent is set first, then scale and local position are reset so the row sits
			    // at unit scale in grid space; Reposition lays the rows out once all are added.
			    go.transform.parent = m_ResourcesList.transform;
			    go.transform.localScale = Vector3.one;
			    go.transform.localPosition = Vector3.zero;
			    var resourceProductivityItem = go.GetComponent<UIMineResourceItem>();
			    resourceProductivityItem.Initialize(item);
            }
		}
		m_ResourcesList.Reposition();
	}

	private void InitTransport()
	{
		// Every transport entry gets a row, including entries whose item is unknown.
		m_TransportInfos = m_PlayerProfile.GetTransport();
		foreach (var item in m_TransportInfos)
		{
			var go = (GameObject)Instantiate(m_TransportItemPrefab);
			go.transform.parent = m_TransportList.transform;
			go.transform.localScale = Vector3.one;
			go.transform.localPosition = Vector3.zero;
			var transporItem = go.GetComponent<UIPlayerProfileTransportItem>();
			transporItem.Initialize(item);
		}
		m_TransportList.Reposition();
	}

    private void InitCities()
    {
        m_CityInfos = m_PlayerProfile.GetCities();
    	foreach (var item in m_CityInfos)
        {
            var go = (GameObject)Instantiate(m_CityItemPrefab);
            go.transform.parent = m_CitiesList.transform;
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = Vector3.zero;
            var cityItem = go.GetComponent<UIPlayerProfileCityItem>();
            cityItem.Initialize(item);
        }
        m_CitiesList.Reposition();
    }
}
