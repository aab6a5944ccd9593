using System;
using System.Collections.Generic;
using System.Linq;
using GameEconomyDataBase;
using UnityEngine;

/// <summary>
/// Города локации (логика экранов городов) и показ экрана города с соседними экранами.
/// </summary>
public class CityScreenManager : BaseManager, IStorable, ITickable
{
	public const string CityScreenPrefabPath = "Prefabs/CityScreen";

	public List<CityScreenLogic> m_cities = new List<CityScreenLogic>();
	public CityScreen m_cityScreen;
	public CityScreen m_cityScreenNext;
	public CityScreen m_cityScreenPrev;

	private QuarterBuildController m_BuildController;

	public event Action<CityScreenLogic, bool> OnEnableCityScreen;
	public event Action<bool> OnSelectionModeChanged;

	public static CityScreenManager Instance
	{
		get { return GameManager.Instance != null ? GameManager.Instance.GetManager<CityScreenManager>() : null; }
	}

	public bool SelectionModeActive { get; private set; }

	public QuarterBuildController BuildController
	{
		get { return m_BuildController ?? (m_BuildController = new QuarterBuildController(this)); }
	}

	// города текущей локации с экранами из профайлов экранов городов
	public override void Init()
	{
		base.Init();
		m_cities.Clear();
		var screens = DynamicContentProvider.Load("GameData/CityScreenProfiles") as CityScreenProfileData;
		var cities = DynamicContentProvider.Load("GameData/MapObjectProfiles/CityProfiles") as CityProfileData;
		if (screens == null || cities == null)
		{
			Debug.LogError("Cannot load CityScreenProfileData or CityProfileData");
			return;
		}
		var cityItemIds = new HashSet<int>(cities.m_CityProfiles.Where(c => c.m_InstanceItemId == GameManager.LocationItemId).Select(c => c.m_ItemId));
		foreach (CityScreenProfile profile in screens.m_Profiles.Where(p => cityItemIds.Contains(p.m_CityItemId)))
		{
			m_cities.Add(new CityScreenLogic(profile));
		}
	}

	public override void OnInstanceStart()
	{
		base.OnInstanceStart();
		foreach (CityScreenLogic city in m_cities)
		{
			city.OnInstanceStart();
		}
	}

	public CityScreenLogic GetCity(int cityItemId)
	{
		return m_cities.FirstOrDefault(c => c.CityItemId == cityItemId);
	}

	public CityScreenLogic GetCityByObjectId(int objectId)
	{
		return m_cities.FirstOrDefault(c => c.CityLogic != null && c.CityLogic.Id == objectId);
	}

	public BaseQuarterLogic FindQuarter(int quarterId)
	{
		foreach (CityScreenLogic city in m_cities)
		{
			BaseQuarterLogic quarter = city.GetQuarter(quarterId);
			if (quarter != null)
			{
				return quarter;
			}
		}
		return null;
	}

	public List<BaseQuarterLogic> GetAllQuarterList(QuarterItem.QuarterType quarterType)
	{
		return m_cities.SelectMany(c => c.GetQuarters(quarterType)).ToList();
	}

	public IEnumerable<BaseQuarterLogic> GetQuarterList(QuarterItem.QuarterType quarterType)
	{
		return GetAllQuarterList(quarterType);
	}

	// кварталы, которые можно строить: город доступен, а зона квартала открыта
	public List<BaseQuarterLogic> GetAllBuildebleQuarterList(QuarterItem.QuarterType quarterType)
	{
		return m_cities.Where(c => c.CityLogic != null && c.CityLogic.IsAvailable)
			.SelectMany(c => c.GetQuarters(quarterType).Where(q => c.BuildingZones.Any(z => z.m_itemId == q.m_zoneBuildingId && z.State != BuildingZoneState.Default && !z.m_isDisabled)))
			.ToList();
	}

	#region Selection mode

	public void ActivateSelectionMode()
	{
		SetSelectionMode(true);
	}

	public void DeactivateSelectionMode()
	{
		SetSelectionMode(false);
	}

	private void SetSelectionMode(bool active)
	{
		if (SelectionModeActive != active)
		{
			SelectionModeActive = active;
			if (OnSelectionModeChanged != null)
			{
				OnSelectionModeChanged(active);
			}
		}
	}

	#endregion

	#region City screens

	private List<CityScreenLogic> ScreenCities
	{
		get { return m_cities.Where(c => c.CityLogic != null && c.CityLogic.IsAvailable && !(c.CityLogic is FakeCityLogic)).ToList(); }
	}

	private CityScreenLogic NeighbourCity(CityScreenLogic city, int step)
	{
		List<CityScreenLogic> cities = ScreenCities;
		int index = cities.IndexOf(city);
		if (index < 0 || cities.Count < 2)
		{
			return null;
		}
		return cities[(index + step + cities.Count) % cities.Count];
	}

	private bool IsShown(CityScreenLogic city)
	{
		return new[] { m_cityScreen, m_cityScreenNext, m_cityScreenPrev }.Any(s => s != null && s.m_cityLogic == city);
	}

	private CityScreen CreateScreen(CityScreenLogic city, int offset)
	{
		if (city == null || IsShown(city))
		{
			return null;
		}
		GameObject prefab = DynamicContentProvider.Load(CityScreenPrefabPath) as GameObject;
		if (prefab == null)
		{
			Debug.LogError("Cannot load " + CityScreenPrefabPath);
			return null;
		}
		GameObject screenObject = Instantiate(prefab) as GameObject;
		screenObject.name = "CityScreen " + city.CityItemId;
		screenObject.transform.parent = transform;
		screenObject.transform.localPosition = new Vector3(offset * (CityScreen.CITY_SCREEN_WIDTH + CityScreen.CityViewsInterval), 0f, 0f);
		CityScreen screen = screenObject.GetComponent<CityScreen>();
		if (screen == null)
		{
			screen = screenObject.AddComponent<CityScreen>();
		}
		screen.m_cityItemId = city.CityItemId;
		screen.Setup(city);
		screen.LoatTexture();
		return screen;
	}

	private void DestroyScreen(CityScreen screen)
	{
		if (screen != null)
		{
			screen.IsCurrentScreen = false;
			screen.CloseScreen();
			screen.ReleaseTexture();
			Destroy(screen.gameObject);
		}
	}

	public CityScreen ShowCityScreen(int cityItemId)
	{
		CityScreenLogic city = GetCity(cityItemId);
		if (city == null)
		{
			return null;
		}
		if (m_cityScreen != null)
		{
			HideCityScreen();
		}
		m_cityScreen = CreateScreen(city, 0);
		if (m_cityScreen == null)
		{
			return null;
		}
		m_cityScreen.IsCurrentScreen = true;
		m_cityScreenNext = CreateScreen(NeighbourCity(city, 1), 1);
		m_cityScreenPrev = CreateScreen(NeighbourCity(city, -1), -1);
		if (OnEnableCityScreen != null)
		{
			OnEnableCityScreen(city, true);
		}
		return m_cityScreen;
	}

	public void HideCityScreen()
	{
		DeactivateSelectionMode();
		CityScreenLogic city = m_cityScreen != null ? m_cityScreen.m_cityLogic : null;
		DestroyScreen(m_cityScreenNext);
		DestroyScreen(m_cityScreenPrev);
		DestroyScreen(m_cityScreen);
		m_cityScreen = m_cityScreenNext = m_cityScreenPrev = null;
		if (city != null && OnEnableCityScreen != null)
		{
			OnEnableCityScreen(city, false);
		}
	}

	// следующим экраном показывается указанный город
	public void ReplaceNextCity(int cityItemId)
	{
		CityScreenLogic city = GetCity(cityItemId);
		if (m_cityScreen == null || city == null || city == m_cityScreen.m_cityLogic)
		{
			return;
		}
		DestroyScreen(m_cityScreenNext);
		m_cityScreenNext = null;
		if (m_cityScreenPrev != null && m_cityScreenPrev.m_cityLogic == city)
		{
			DestroyScreen(m_cityScreenPrev);
			m_cityScreenPrev = null;
		}
		m_cityScreenNext = CreateScreen(city, 1);
		if (m_cityScreenNext != null)
		{
			m_cityScreenNext.transform.localPosition = m_cityScreen.transform.localPosition + new Vector3(CityScreen.CITY_SCREEN_WIDTH + CityScreen.CityViewsInterval, 0f, 0f);
		}
	}

	public void ShiftToNextScreen()
	{
		Shift(1);
	}

	public void ShiftToPrevScreen()
	{
		Shift(-1);
	}

	private void Shift(int step)
	{
		CityScreen target = step > 0 ? m_cityScreenNext : m_cityScreenPrev;
		if (m_cityScreen == null || target == null)
		{
			return;
		}
		CityScreenLogic oldCity = m_cityScreen.m_cityLogic;
		DestroyScreen(step > 0 ? m_cityScreenPrev : m_cityScreenNext);
		m_cityScreen.IsCurrentScreen = false;
		if (step > 0)
		{
			m_cityScreenPrev = m_cityScreen;
		}
		else
		{
			m_cityScreenNext = m_cityScreen;
		}
		m_cityScreen = target;
		m_cityScreen.IsCurrentScreen = true;
		CityScreen created = CreateScreen(NeighbourCity(target.m_cityLogic, step), 0);
		if (created != null)
		{
			created.transform.localPosition = target.transform.localPosition + new Vector3(step * (CityScreen.CITY_SCREEN_WIDTH + CityScreen.CityViewsInterval), 0f, 0f);
		}
		if (step > 0)
		{
			m_cityScreenNext = created;
		}
		else
		{
			m_cityScreenPrev = created;
		}
		if (OnEnableCityScreen != null)
		{
			OnEnableCityScreen(oldCity, false);
			OnEnableCityScreen(m_cityScreen.m_cityLogic, true);
		}
	}

	#endregion

	public void Tick(float deltaTime)
	{
		for (int i = 0, count = m_cities.Count; i < count; i++)
		{
			m_cities[i].Tick(deltaTime);
		}
	}

	#region IStorable

	public void Store(Dictionary<string, object> gameData)
	{
		var cities = new Dictionary<string, object>();
		foreach (CityScreenLogic city in m_cities)
		{
			var cityData = new Dictionary<string, object>();
			city.Store(cityData);
			cities[city.CityItemId.ToString()] = cityData;
		}
		gameData["cities"] = cities;
	}

	public bool Restore(Dictionary<string, object> gameData)
	{
		if (gameData == null)
		{
			return true;
		}
		Dictionary<string, object> cities = gameData.GetData("cities");
		foreach (CityScreenLogic city in m_cities)
		{
			Dictionary<string, object> cityData = cities.GetData(city.CityItemId.ToString(), null);
			if (cityData != null)
			{
				city.Restore(cityData);
			}
		}
		return true;
	}

	#endregion

	/// <summary>
	/// Постройка кварталов по их идентификатору в любом городе.
	/// </summary>
	public class QuarterBuildController
	{
		private CityScreenManager m_Manager;

		public QuarterBuildController(CityScreenManager manager)
		{
			m_Manager = manager;
		}

		/// <summary>Постройка квартала игроком: за цену квартала.</summary>
		public bool StartBuildingQuarter(int quarterId, OptionalOut<GameError> error = null)
		{
			BaseQuarterLogic quarter = m_Manager.FindQuarter(quarterId);
			if (quarter == null || !quarter.CityScreenLogic.CheckStartBuildingQuarter(quarterId, error))
				return false;
			Drameren.Pay price = quarter.m_item.GetPrice();
			if (!Drameren.Tools.CheckPayWithdraw(price, error))
				return false;
			int moneyBefore = PlayerProfileManager.Instance.PurchasedMoneyReal;
			Drameren.Tools.Withdraw(price, GameTransactionContextType.quarter, quarter.m_item.m_itemId);
			StatisticsManager.Instance.ReportQuarterBuildUpgradeStart(quarter.CityScreenLogic.m_item.m_itemId, quarter.m_item.m_itemId, price, Mathf.Abs(PlayerProfileManager.Instance.PurchasedMoneyReal - moneyBefore));
			return quarter.CityScreenLogic.StartBuildingQuarter(quarterId, error);
		}
	}
}
