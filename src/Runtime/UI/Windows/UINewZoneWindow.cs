/*
 * Shows the cities, mines and selected quarters of a GlobalMapZone, and gives an action button
 * that either shares or closes. Refresh rebuilds the city grid, then the mine grid, then stacks
 * whichever blocks ended up active and stretches the background to their total height, and last
 * sets the action label. The two content rebuilds decide which blocks are active, and
 * ArrangeContent reads that state, so the order inside Refresh matters. While the window is open,
 * a sharing-flag event re-labels the action button; OnClosed removes that handler.
 */
using System.Collections.Generic;
using System.Linq;
using AndaForceUtils.Data.Extension;
using AndaForceUtils.Enumerations;
using DG.Tweening;
using UnityEngine;

public class UINewZoneWindow : UIBaseWindow, ITestScriptEntity
{
	[SerializeField]
	private UIBaseButton m_CloseButton;

	[SerializeField]
	private UIWidget m_BackgroundWidget;
	[SerializeField]
	private UIResizer m_FrameWidget;

	[SerializeField]
	private UIZoneCityItem m_CityItemPrefab;
	[SerializeField]
	private UIZoneMineItem m_MineItemPrefab;

	[SerializeField]
	private Transform m_CityBlock;
	[SerializeField]
	private Transform m_MineBlock;

	[SerializeField]
	private UIGridPlus m_CityGrid;
	[SerializeField]
	private UIGridPlus m_MineGrid;

	/// <summary>
	/// Vertical sizes used by ArrangeContent: the top gap, then the height each visible block takes
	/// up.
	/// </summary>
	[SerializeField]
	private float m_SpaceBlockSize;
	[SerializeField]
	private float m_CityBlockSize;
	[SerializeField]
	private float m_MineBlockSize;

	[SerializeField]
	private UIBaseButton m_ActionButton;
	[SerializeField]
	private UILabel m_ActionButtonLabel;

	/// <summary>
	/// Set from the open context. It stays null when the context is not a GlobalMapZone, and then
	/// both blocks are hidden and both grids are left empty.
	/// </summary>
	private GlobalMapZone m_Zone;

	/// <summary>
	/// Instances created for the current zone. Each rebuild destroys every entry and clears its
	/// list before filling it again, so repeated Refresh calls never stack up duplicates.
	/// </summary>
	private List<UIZoneCityItem> m_CityItems = new List<UIZoneCityItem>();
	private List<UIZoneMineItem> m_MineItems = new List<UIZoneMineItem>();

	#region Overrides

	protected override void OnOpened(object baseContext)
	{
		// An "as" cast, so a context of the wrong type gives null here instead of throwing.
		m_Zone = baseContext as GlobalMapZone;
		Refresh();
		// Lets a change to the player's sharing flag switch the action label between share and
		// close while the window is open.
		FacebookManager.Instance.PlayerSharingEnabledChangeEvent += OnSharingChange;

		m_CloseButton.OnButtonClick += OnCloseButtonClicked;
		m_ActionButton.OnButtonClick += OnActionButtonClicked;
	}

	/// <summary>
	/// ArrangeContent reads activeSelf on the two blocks, and the content rebuilds set it just
	/// before, so this order must be kept.
	/// </summary>
	public void Refresh()
	{
		RefreshCityContent();
		RefreshMineContent();
		ArrangeContent();
		RefreshAcceptButtonLabel();
	}

	private void OnSharingChange(bool obj)
	{
		RefreshAcceptButtonLabel();
	}

	#endregion

	#region Actions

	private void RefreshAcceptButtonLabel()
	{
		// Shows the share caption only when both sharing flags are on. Otherwise it shows the
		// close caption.
		if (FacebookManager.Instance.AppSharingEnabled && FacebookManager.Instance.PlayerSharingEnabled)
		{
			m_ActionButtonLabel.text = LocMan.GetStr("share_label");
		}
		else
		{
			m_ActionButtonLabel.text = LocMan.GetStr("button_close");
		}
	}

	private void RefreshCityContent()
	{
		// Removes the previous entries first, so a zone that now has fewer cities shows no
		// leftovers.
		for (int i = 0; i < m_CityItems.Count; i++)
		{
			Object.Destroy(m_CityItems[i].gameObject);
		}
		m_CityItems.Clear();

		if (m_Zone != null)
		{
			// Keeps every loaded city whose item id is listed in the zone. The entries follow the
			// order of CityScreenManager's list, not the zone's id list.
			var cities = CityScreenManager.Instance.m_cities.Where(arg => m_Zone.Item.m_cityItemIds.Contains(arg.m_item.m_itemId)).ToArray();
			foreach (var cityScreenLogic in cities)
			{
				var zoneCity = CreateCityItem();
				m_CityItems.Add(zoneCity);
				zoneCity.Bind(cityScreenLogic.m_item);
			}
		}

		// The city block is shown only when a zone is set and at least one of its cities was
		// found. ArrangeContent then skips a hidden block.
		m_CityBlock.gameObject.SetActive(m_Zone != null && m_CityItems.Count > 0);
	}

	protected override void OnClosed()
	{
		base.OnClosed();
		FacebookManager.Instance.PlayerSharingEnabledChangeEvent -= OnSharingChange;
	}

	private void RefreshMineContent()
	{
		for (int i = 0; i < m_MineItems.Count; i++)
		{
			Object.Destroy(m_MineItems[i].gameObject);
		}
		m_MineItems.Clear();

		if (m_Zone != null)
		{
			// A group counts only when the zone lists its Id and it has an ActiveMine. Groups
			// without an ActiveMine are skipped, because their ActiveMine.ItemData is what gets
			// bound.
			var mineGroups = MineManager.Instance.Groups.Where(arg => m_Zone.Item.m_mineGroupIds.Contains(arg.Id) && arg.ActiveMine != null);
			foreach (var mineGroup in mineGroups)
			{
				var zoneMine = CreateMineItem();
				// Mine-group entries take the "002" name prefix and quarter entries below take
				// "001". Both kinds go into the same mine grid.
				zoneMine.name = "002" + zoneMine.name;
				m_MineItems.Add(zoneMine);
				zoneMine.Bind(mineGroup.ActiveMine.ItemData);
			}

			// Quarters of the zone's cities are also listed in the mine block. A city id that
			// GetCity does not resolve is skipped.
			foreach (var cityItemId in m_Zone.Item.m_cityItemIds)
			{
				var city = CityScreenManager.Instance.GetCity(cityItemId);
				if (city != null)
				{
					// Only the four quarter types tested here (TransportAir, Science, Office,
					// ControlCenter) are listed. Any other type is left out.
					var quarters =
						city.GetQuarters()
							.Where(
								x =>
									x.m_item.m_type == QuarterItem.QuarterType.TransportAir ||
									x.m_item.m_type == QuarterItem.QuarterType.Science ||
									x.m_item.m_type == QuarterItem.QuarterType.Office ||
									x.m_item.m_type == QuarterItem.QuarterType.ControlCenter).ToList();
					if (quarters != null && quarters.Count > 0)
					{
						foreach (var quarter in quarters)
						{
							var zoneMine = CreateMineItem();
							zoneMine.name = "001" + zoneMine.name;
							m_MineItems.Add(zoneMine);
							zoneMine.Bind(quarter.m_item);
						}
					}
				}
			}
		}

		m_MineBlock.gameObject.SetActive(m_Zone != null && m_MineItems.Count > 0);
	}

	private void ArrangeContent()
	{
		// Starts one gap below the origin and moves down past each visible block. Example: gap 20,
		// city 100, mine 80 puts the city block at y=-20 and the mine block at y=-120, leaving y
		// at -200. With only the mine block active, it sits at -20 and y ends at -100.
		Vector3 currentOffset = new Vector3(0f, -m_SpaceBlockSize);

		if (m_CityBlock.gameObject.activeSelf)
		{
			m_CityBlock.localPosition = currentOffset;
			currentOffset.y -= m_CityBlockSize;
		}

		if (m_MineBlock.gameObject.activeSelf)
		{
			m_MineBlock.localPosition = currentOffset;
			currentOffset.y -= m_MineBlockSize;
		}

		// The background's y scale becomes the total stacked height. That is 200 in the example,
		// or just the gap when both blocks are hidden.
		Vector3 backgroundScale = m_BackgroundWidget.transform.localScale;
		backgroundScale.y = Mathf.Abs(currentOffset.y);
		m_BackgroundWidget.transform.localScale = backgroundScale;
		m_FrameWidget.UpdateSize();

		// The grids lay out their children only after all the new items were parented to them by
		// the rebuilds.
		m_CityGrid.Reposition();
		m_MineGrid.Reposition();
	}

	#endregion

	#region UI callbacks

	private void OnActionButtonClicked(UIBaseControl obj)
	{
		// Shares a zone-unlock story when the player flag is set. The window closes whether or not
		// anything was shared.
		if (FacebookManager.Instance.PlayerSharingEnabled)
		{
			FacebookGraphStory graphStory = FacebookGraphStoryBuilder.BuildZoneUnlock(m_Zone.Item);
			FacebookManager.Instance.ShareGraphStory(graphStory, true);
		}
		this.Close();
	}

	private void OnCloseButtonClicked(UIBaseControl sender)
	{
		this.Close();
	}

	#endregion

	/// <summary>
	/// Setting transform.parent keeps the world transform, so local position and scale are reset
	/// afterwards. The item then starts at the grid origin at unit scale, and Reposition places it.
	/// </summary>
	private UIZoneCityItem CreateCityItem()
	{
		UIZoneCityItem newItem = Object.Instantiate<UIZoneCityItem>(m_CityItemPrefab);
		newItem.transform.parent = m_CityGrid.transform;
		newItem.transform.localPosition = Vector3.zero;
		newItem.transform.localScale = Vector3.one;
		return newItem;
	}

	private UIZoneMineItem CreateMineItem()
	{
		UIZoneMineItem newItem = Object.Instantiate<UIZoneMineItem>(m_MineItemPrefab);
		newItem.transform.parent = m_MineGrid.transform;
		newItem.transform.localPosition = Vector3.zero;
		newItem.transform.localScale = Vector3.one;
		return newItem;
	}

	#region ITestScriptEntity implementation

	/// <summary>
	/// Only the close button is reachable. The event id's string value is sent as a message to that
	/// button's GameObject, and true means the component was handled. itemId is not used here.
	/// </summary>
	public bool CallEvent(ComponentId componentIdentifier, UIEventId eventIdentifier, int itemId)
	{
		switch (componentIdentifier)
		{
			case ComponentId.ButtonClose:
				m_CloseButton.SendMessage(eventIdentifier.GetStringValue());
				return true;
		}
		return false;
	}

	#endregion
}
