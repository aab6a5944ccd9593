/*
 * A single row in the friend request list, showing a friend's picture, a text line and
 * accept/decline buttons. Init fills it from a FacebookMineAdmin entry and changes the buttons and
 * text by its state. It fetches the picture and the name asynchronously through callbacks. Button
 * clicks are passed on as events that carry this row.
 */
using System;
using UnityEngine;

public class UIFriendItem : MonoBehaviour
{
	public enum FriendItemType
	{
		request,
		accept
	}

	public event System.Action<UIFriendItem> OnAcceptButtonClicked;
	public event System.Action<UIFriendItem> OnDeclineButtonClicked;

	public UITexture m_FriendImageTexture;
	public UILabel m_FriendTextLabel;
	public UIBaseButton m_AcceptButton;
	public UIBaseButton m_DeclineButton;
	public UIGridPlus m_buttonsGrid;
	public UILabel m_greenButtonLabel;

	private MineItem m_MineItem;
	public FacebookMineAdmin m_FriendInfo;

	private void Awake()
	{
		m_AcceptButton.OnButtonClick += OnAcceptButtonClick;
		m_DeclineButton.OnButtonClick += OnDeclineButtonClick;
	}

	void OnDeclineButtonClick (UIBaseControl obj)
	{
		if(OnDeclineButtonClicked != null)
		{
			// Raised only if someone subscribed. The owning window decides what happens next.
			OnDeclineButtonClicked(this);
		}
	}

	void OnAcceptButtonClick (UIBaseControl obj)
	{
		if(OnAcceptButtonClicked != null)
		{
			OnAcceptButtonClicked(this);
		}
	}

	public void Init(FacebookMineAdmin friendInfo)
	{
		m_FriendInfo = friendInfo;
		FacebookMineAdminManager.Instance.GetFacebookUserImage(m_FriendInfo.m_FacebookId, SetUserImage);
		MineLogic mine = MineManager.Instance.GetMine(friendInfo.m_MineId);
		// m_MineItem stays null if the mine is not found, and SetUserName then shows an empty mine
		// name.
		if(mine != null)
			m_MineItem = mine.ItemData;
		// Requested after m_MineItem is set, so a callback that runs at once still sees the mine
		// data.
		FacebookManager.Instance.RequestUser(friendInfo.m_FacebookId, SetUserName);
		switch(m_FriendInfo.m_State)
		{
			case FacebookMineAdmin.State.Accepted:
				// Accepted entries keep a single green button that is relabelled. Every other
				// state keeps both buttons.
				m_DeclineButton.gameObject.SetActive(false);
				m_greenButtonLabel.text = LocMan.GetStr("find_reputation");
				break;
			default:
				m_greenButtonLabel.text = LocMan.GetStr("help_button_label");
				break;
		}
		// Repositions the button grid because hiding the decline button changes the layout.
		m_buttonsGrid.Reposition();
	}

	void SetUserName (FacebookUser user)
	{
		// A null user leaves the label unchanged.
		if(user != null)
		{
			switch(m_FriendInfo.m_State)
			{
				case FacebookMineAdmin.State.Accepted:
					m_FriendTextLabel.text = LocMan.GetStrFormat("accept_mine_admin_text", new object[]{user.Name});
					break;
				default:
					m_FriendTextLabel.text = LocMan.GetStrFormat("request_mine_admin_text", new object[]{user.Name, m_MineItem != null ? LocMan.GetStr(m_MineItem.m_itemNameKey) : string.Empty}); break;
			}
			m_FriendTextLabel.MarkAsChanged();
		}
	}

	void SetUserImage (Texture2D texture)
	{
		if(texture != null && m_FriendImageTexture != null)
		{
			m_FriendImageTexture.mainTexture = texture;
		}
	}
}
