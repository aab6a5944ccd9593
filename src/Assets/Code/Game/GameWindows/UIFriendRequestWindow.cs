/*
 * Fills a scrollable window with friend rows, first pending requests and then accepted entries,
 * with at most m_MaxFriendItems rows. Request rows accept or decline through
 * FacebookMineAdminManager and are destroyed. Accepted rows only close the window and highlight
 * their mine. The window closes itself once the last row is gone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIFriendRequestWindow : UIBaseWindow
{
	[SerializeField] UIBaseButton m_closeButton;
	[SerializeField] UIFriendItem m_ItemPrefab;
	[SerializeField] UIGridPlus m_Grid;
	[SerializeField] UIBaseButton m_ScrollUpButton;
	[SerializeField] UIBaseButton m_ScrollDownButton;
	[SerializeField] UIDraggablePanel m_DraggablePanel;

	/// <summary>
	/// Total row limit shared by request rows and accepted rows.
	/// </summary>
	int m_MaxFriendItems = 10;
	List<UIFriendItem> m_FriendItems = new List<UIFriendItem>();

	protected override void OnOpened (object context)
	{
		m_closeButton.OnButtonClick += OnCloseButtonClick;
		m_ScrollUpButton.OnButtonClick += OnScrollUp;
		m_ScrollDownButton.OnButtonClick += OnScrollDown;
		int requestCount = m_MaxFriendItems;
		// If requests alone exceed the limit, up to 3 slots are kept for accepted rows. With 15
		// requests and 5 accepted, requestCount = 7, giving 7 request rows and 3 accepted rows.
		// With 8 requests, all 8 show and 2 accepted rows fill the rest.
		if(FacebookMineAdminManager.Instance.FriendRequests.Count > m_MaxFriendItems)
		{
			requestCount = m_MaxFriendItems - Mathf.Min(3, FacebookMineAdminManager.Instance.FriendAccepted.Count);
		}
		int count = 0;
		for(int i = 0; i < FacebookMineAdminManager.Instance.FriendRequests.Count && count < requestCount; i++)
		{
			UIFriendItem newFriendItem = Instantiate(m_ItemPrefab) as UIFriendItem;
			// Only rows that were actually created count toward the limit.
			if(newFriendItem != null)
			{
				newFriendItem.transform.parent = m_Grid.transform;
				newFriendItem.transform.localPosition = Vector3.zero;
				newFriendItem.OnAcceptButtonClicked += OnAcceptButtonClicked;
				newFriendItem.OnDeclineButtonClicked += OnDeclineButtonClicked;
				newFriendItem.Init(FacebookMineAdminManager.Instance.FriendRequests[i]);
				// The "1_" and "0_" prefixes mark request rows and accepted rows in their object
				// names.
				newFriendItem.name = "1_" + newFriendItem.name;
				m_FriendItems.Add(newFriendItem);
				count++;
			}
		}
		for(int i = 0; i < FacebookMineAdminManager.Instance.FriendAccepted.Count && count < m_MaxFriendItems; i++)
		{
			UIFriendItem newFriendItem = Instantiate(m_ItemPrefab) as UIFriendItem;
			if(newFriendItem != null)
			{
				newFriendItem.transform.parent = m_Grid.transform;
				newFriendItem.transform.localPosition = Vector3.zero;
				newFriendItem.Init(FacebookMineAdminManager.Instance.FriendAccepted[i]);
				// Accepted rows have their decline button hidden by Init, so only the accept event
				// is wired, and it goes to the show action.
				newFriendItem.OnAcceptButtonClicked += OnShowButtonClicked;
				newFriendItem.name = "0_" + newFriendItem.name;
				m_FriendItems.Add(newFriendItem);
				count++;
			}
		}
		m_Grid.repositionNow = true;
	}

	void OnShowButtonClicked (UIFriendItem friend)
	{
		MineLogic mine = MineManager.Instance.GetMine(friend.m_FriendInfo.m_MineId);
		if(mine != null)
		{
			Close();
			Guide.HiglightMines(new List<MineLogic>(){mine});
		}
	}

	void OnAcceptButtonClicked (UIFriendItem item)
	{
		FacebookMineAdminManager.Instance.AcceptRequestFromFriend(item.m_FriendInfo);
		// The row is deactivated right away because Destroy only removes the object at the end of
		// the frame.
		item.gameObject.SetActive(false);
		item.OnAcceptButtonClicked -= OnAcceptButtonClicked;
		item.OnDeclineButtonClicked -= OnDeclineButtonClicked;
		Destroy(item.gameObject);
		m_FriendItems.Remove(item);
		// Once the last row is handled, the window closes.
		if(m_FriendItems.Count == 0)
		{
			CloseWindow();
		}
		m_Grid.repositionNow = true;
	}

	void OnDeclineButtonClicked (UIFriendItem item)
	{
		FacebookMineAdminManager.Instance.DeclineRequestFromFriend(item.m_FriendInfo);
		item.gameObject.SetActive(false);
		item.OnAcceptButtonClicked -= OnAcceptButtonClicked;
		item.OnDeclineButtonClicked -= OnDeclineButtonClicked;
		Destroy(item.gameObject);
		m_FriendItems.Remove(item);
		if(m_FriendItems.Count == 0)
		{
			CloseWindow();
		}
		m_Grid.repositionNow = true;
	}

	void OnScrollUp (UIBaseControl obj)
	{
		// Both scroll buttons move the draggable panel by a fixed step of 1.5, in opposite
		// directions.
		m_DraggablePanel.Scroll(-1.5f);
	}

	void OnScrollDown (UIBaseControl obj)
	{
		m_DraggablePanel.Scroll(1.5f);
	}

	protected override void OnClosed ()
	{
		// Undoes the button subscriptions made in OnOpened, so reopening the window does not stack
		// handlers.
		m_closeButton.OnButtonClick -= OnCloseButtonClick;
		m_ScrollUpButton.OnButtonClick -= OnScrollUp;
		m_ScrollDownButton.OnButtonClick -= OnScrollDown;
	}

	void CloseWindow ()
	{
		Close();
	}

	void OnCloseButtonClick (UIBaseControl obj)
	{
		CloseWindow();
	}
}
