/*
 * Lays out event items in a grid and animates them on and off screen. Items come from the Create
 * methods, which load a prefab, park it inactive under the grid and wire its Showing and Hiding
 * events to ShowEvent and HideEvent. Each call to ShowEvent or HideEvent changes EventList and
 * then calls Reposition, which sorts the items and tweens each one to its cell. Friend-admin
 * changes from FacebookMineAdminManager shrink or grow the usable height, which changes how many
 * items fit in a column.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIEventPanel : MonoBehaviour
{
	public UIGridPlus grid;
	private const float DEFAULT_MAX_HEIGHT = 1100f;
	private const float DEFAULT_MIN_HEIGHT = 900f;
	/// <summary>
	/// Starts at the max height, so the first HandleOnFriendsUpdated call only re-lays out if there
	/// are pending friend entries.
	/// </summary>
	private float m_Height = DEFAULT_MAX_HEIGHT;

	public List<UIEventItem> EventList = new List<UIEventItem>();
	/// <summary>
	/// Holds only the layout tweens from Reposition, so they can be killed before the next layout.
	/// Hide tweens are kept out of this list so they are never cut short.
	/// </summary>
	private List<Holoville.HOTween.Tweener> TweenList = new List<Holoville.HOTween.Tweener>();

	public void Start()
	{
		FacebookMineAdminManager.Instance.Change+= HandleOnFriendsUpdated;
		// Applies the current friend state once, because Change only fires on later updates.
		HandleOnFriendsUpdated();
	}

	void OnDestroy()
	{
		if (GameManager.Instance != null)
			FacebookMineAdminManager.Instance.Change -= HandleOnFriendsUpdated;
	}

	void HandleOnFriendsUpdated()
	{
		// Pending friend requests or acceptances leave less room, so the panel drops to 900.
		// Reposition runs only when the height actually changes.
		if(FacebookMineAdminManager.Instance.FriendRequests.Count > 0 || FacebookMineAdminManager.Instance.FriendAccepted.Count > 0)
		{
			if(m_Height != DEFAULT_MIN_HEIGHT)
			{
				m_Height = DEFAULT_MIN_HEIGHT;
				Reposition();
			}
		}
		else
		{
			if(m_Height != DEFAULT_MAX_HEIGHT)
			{
				m_Height = DEFAULT_MAX_HEIGHT;
				Reposition();
			}
		}
	}

	public void Show ()
	{
		transform.localPosition = Vector3.zero;
	}

	public void Hide ()
	{
		// Moves the panel off to the side instead of deactivating it, so its items and tweens keep
		// running.
		transform.localPosition = new Vector3(2048.0f, 0.0f);
	}

	void Reposition()
	{
		// The height is divided by the HUD scale squared. For example, 1100 at scale 1.0 stays
		// 1100, and with a cellHeight of 100 that gives column = 11 items per vertical column.
		float heignt = m_Height / (RunOptions.Container.HUDScale.GetValue() * RunOptions.Container.HUDScale.GetValue());
		// Clamped to at least 1 so the divisions by column below never divide by zero.
		int column = (Mathf.Max(1, Mathf.FloorToInt(heignt / grid.cellHeight)));
		for(int i = 0; i < TweenList.Count; i++) {
			if(TweenList[i] != null)
				TweenList[i].Kill();
		}
		TweenList.Clear();

		// OrderBy is stable, so items of the same Type keep the order they were added in.
		EventList = EventList.OrderBy(x => (int) x.Type).ToList();
		for (int i = 0; i < EventList.Count; i++) {
			// New items first jump to three cell widths to the right, so their tween slides them
			// in from the side.
			if (EventList[i].MyState == UIEventItem.State.created)
				EventList[i].transform.localPosition = new Vector3(grid.cellWidth * 3, -grid.cellHeight * (i - column * (i / column)), 0);
			// Fills top to bottom, then starts a new column to the left. With column = 11 and i =
			// 13, x = -cellWidth and y = -2 * cellHeight.
			Vector3 vector3 = new Vector3((i / column) * -grid.cellWidth, -grid.cellHeight * (i - column * (i / column)), 0);
			if (EventList[i].transform.localPosition != vector3) 
			{
				UIEventItem item = EventList[i];
				// The 2 second delay holds the item hidden until its tween starts, then OnStart
				// activates it and marks it showing.
				Holoville.HOTween.Tweener tweener =  Holoville.HOTween.HOTween.To (item.transform, 0.5f, new Holoville.HOTween.TweenParms().Prop("localPosition",vector3).Delay(2.0f).
				                       OnStart(()=>{item.gameObject.SetActive(true); item.MyState = UIEventItem.State.showing;}));
				TweenList.Add(tweener);
			}
		}
	}

	public void HideEvent(UIEventItem event_item)
	{
		if (event_item != null && EventList.Contains (event_item)) 
		{
			// Slides the item out to the right, keeping its row, and destroys it when the slide
			// completes.
			Holoville.HOTween.HOTween.To(event_item.transform, 0.5f, new Holoville.HOTween.TweenParms().Prop("localPosition",new Vector3(grid.cellWidth * 3, event_item.transform.localPosition.y, event_item.transform.localPosition.z)).
			                       OnComplete(()=>{RemoveEvent(event_item);}));
			// Removed from the list right away, so the Reposition that follows closes the gap
			// while the slide-out is still playing.
			EventList.Remove(event_item);
			Reposition();
		}
	}

	public void RemoveEvent(UIEventItem event_item)
	{
		if (event_item != null) {
			// Unhooks the panel's handlers before destroying, so the item's events cannot call
			// back into this panel.
			event_item.Showing -= ShowEvent;
			event_item.Hiding -= HideEvent;
			Destroy(event_item.gameObject);
			event_item.GetType();
		}
	}

	public void ShowEvent(UIEventItem event_item)
	{
		EventList.Add (event_item);
		Reposition();
	}

	public UIEventItemAmazon CreateEventAmazon()
	{
		// Each Create method returns null if the prefab or the instance is missing. Otherwise the
		// item stays inactive until a Reposition tween starts.
		GameObject prefab = Resources.Load ("Prefabs/GUI/Windows/GridItems/" + "UIEventItemAmazon") as GameObject;
		if (prefab == null)
			return null;

		GameObject go = Drameren.Tools.Instantiate(prefab,grid.gameObject);
		if (go == null)
			return null;

		UIEventItemAmazon socialEventItem = go.GetComponent<UIEventItemAmazon> ();
		go.SetActive (false);
		socialEventItem.Showing += ShowEvent;
		socialEventItem.Hiding += HideEvent;
		return socialEventItem;
	}

	public UIEventItemGooglePlay CreateEventGooglePlay()
	{
		GameObject prefab = Resources.Load ("Prefabs/GUI/Windows/GridItems/" + "UIEventItemGooglePlay") as GameObject;
		if (prefab == null)
			return null;
		
		GameObject go = Drameren.Tools.Instantiate (prefab, grid.gameObject);
		if (go == null)
			return null;

		UIEventItemGooglePlay googleItem = go.GetComponent<UIEventItemGooglePlay> ();
		go.SetActive (false);
		googleItem.Showing += ShowEvent;
		googleItem.Hiding += HideEvent;
		return googleItem;
	}

	public UIEventItemBank CreateEventItemBank()
	{
		GameObject prefab = Resources.Load ("Prefabs/GUI/Windows/GridItems/" + "UIEventItemBank") as GameObject;
		if (prefab == null)
			return null;

		GameObject go = Drameren.Tools.Instantiate(prefab,grid.gameObject);
		if (go == null)
			return null;

		UIEventItemBank newEventItemBank = go.GetComponent<UIEventItemBank>();
		go.SetActive(false);
		newEventItemBank.Showing += ShowEvent;
		newEventItemBank.Hiding+=HideEvent;
		return newEventItemBank;
	}

	public UIEventItemSocial CreateEventItemSocial()
	{
		GameObject prefab = Resources.Load ("Prefabs/GUI/Windows/GridItems/" + "UIEventItemSocial") as GameObject;
		if (prefab == null)
			return null;
		
		GameObject go = Drameren.Tools.Instantiate(prefab,grid.gameObject);
		if (go == null)
			return null;
		
		UIEventItemSocial newBankItem = go.GetComponent<UIEventItemSocial>();
		go.SetActive(false);
		newBankItem.Showing += ShowEvent;
		newBankItem.Hiding+=HideEvent;
		return newBankItem;
	}
}
