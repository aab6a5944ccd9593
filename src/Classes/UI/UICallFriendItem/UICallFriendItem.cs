/*
 * One row of a friend list. Init fills the name, adding a localized suffix when workingAtMine is
 * set, and the picture. Toggling the checkbox is re-raised as OnCheckboxClick with the user's id
 * and new state.
 */
using UnityEngine;
using System;

public class UICallFriendItem : MonoBehaviour
{
    public UIAsyncImage m_FriendImageTexture;

    public CallFriendItem m_friendItem;

    public UILabel m_FriendTextLabel;

    public UICheckbox m_CheckBox;

    public event Action<String, Boolean> OnCheckboxClick;

    void Awake()
    {
        m_CheckBox.OnCheckboxClick += HandleOnCheckboxClick;
    }

    /// <summary>
    /// Reads m_friendItem.m_user, so Init must have succeeded before the checkbox is clicked.
    /// </summary>
    void HandleOnCheckboxClick(UICheckbox box, Boolean check)
    {
        if (OnCheckboxClick != null)
        {
            OnCheckboxClick(m_friendItem.m_user.Id, check);
        }
    }

    /// <summary>
    /// Returns early on a null friend or user, leaving any earlier contents unchanged.
    /// </summary>
    public void Init(CallFriendItem friend)
    {
        if (friend == null) { return; }

        if (friend.m_user == null) { return; }

        m_friendItem = friend;

        String str = m_friendItem.m_user.Name;

        if (m_friendItem.workingAtMine)
        {
            str = str + " " + LocMan.GetStr("call_friends_at_mine");
        }
        m_FriendTextLabel.text = str;

        m_FriendImageTexture.DisplayPlayerPicture(m_friendItem.m_user);
    }
}
