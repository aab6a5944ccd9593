/*
 * Lets the player pick Facebook friends to ask for help with a mine, fifteen to a page. On
 * opening, the context supplies the mine id and button handlers are attached. CreateBaseFriendList
 * then builds an ordered base list once, and RefreshCurrentPage draws the current page from
 * m_SortedUsersList. OnTextChanged refilters the base list into m_SortedUsersList and restarts at
 * page zero, and paging stays within 0..m_LastPageIndex. Checkbox state lives on CallFriendItem
 * objects shared by both lists, so selections survive paging and filtering, and both call buttons
 * end in CallFriends.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

public class UICallFriendsWindow : UIBaseWindow
{
    /// <summary>
    /// OnOpened requires an instance of this type as its context; m_mineId is the mine the help
    /// request is sent for.
    /// </summary>
    public sealed class Context
    {
        public int m_mineId;
    }

    [SerializeField]
    private UIBaseButton m_closeButton;

    [SerializeField]
    private UIGridPlus m_Grid;

    [SerializeField]
    private UIInput m_input;

    [SerializeField]
    private UIBaseButton m_CallAllButton;

    [SerializeField]
    private UIBaseButton m_CallButton;

    [SerializeField]
    private UIBaseButton m_Left;

    [SerializeField]
    private UIBaseButton m_Right;

    [SerializeField]
    private UICallFriendItem m_ItemPrefab;

    private int m_mineId;

    private int m_currentPage;

    private List<UICallFriendItem> m_UIFriendsItemsOnPage = new List<UICallFriendItem>();

    /// <summary>
    /// Page size, and also the sum of the installed and iOS caps used in CreateBaseFriendList (8 +
    /// 7).
    /// </summary>
    private int m_maxUsersOnPage = 15;

    /// <summary>
    /// Cap on friends with the game installed placed at the head of the base list, so they fill the
    /// start of the first page.
    /// </summary>
    private int m_maxFirstPageUsersInstalled = 8;

    /// <summary>
    /// Zero-based index of the last page, recomputed whenever m_SortedUsersList is rebuilt.
    /// </summary>
    private int m_LastPageIndex;

    /// <summary>
    /// The list currently shown: either the whole base list or a filtered and reordered subset of
    /// it, holding the same item objects as m_BaseUsersList.
    /// </summary>
    private List<CallFriendItem> m_SortedUsersList = new List<CallFriendItem>();

    /// <summary>
    /// Full list in fixed priority order, built once per opening; the call button reads selection
    /// flags from here.
    /// </summary>
    private List<CallFriendItem> m_BaseUsersList = new List<CallFriendItem>();

    protected override void OnOpened(object context)
    {
        Context callfriendcontext = context as Context;

        this.m_mineId = callfriendcontext.m_mineId;
        this.m_closeButton.OnButtonClick += this.OnCloseButtonClick;
        this.m_CallAllButton.OnButtonClick += this.OnCallAllButtonClick;
        this.m_CallButton.OnButtonClick += this.OnCallButtonClick;
        this.m_Left.OnButtonClick += this.GoToPreviousPage;
        this.m_Right.OnButtonClick += this.GoToNextPage;
        this.CreateBaseFriendList();
        this.RefreshCurrentPage();
    }

    protected override void OnClosed()
    {
        this.m_closeButton.OnButtonClick -= this.OnCloseButtonClick;
        this.m_CallAllButton.OnButtonClick -= this.OnCallAllButtonClick;
        this.m_CallButton.OnButtonClick -= this.OnCallButtonClick;
        this.m_Left.OnButtonClick -= this.GoToPreviousPage;
        this.m_Right.OnButtonClick -= this.GoToNextPage;
    }

    private void GoToNextPage(UIBaseControl obj)
    {
        // Moves only while a later page exists, so the index never passes m_LastPageIndex.
        if (this.m_currentPage + 1 <= m_LastPageIndex)
        {
            this.m_currentPage++;
            this.RefreshCurrentPage();
        }
    }

    private void GoToPreviousPage(UIBaseControl obj)
    {
        if (this.m_currentPage - 1 >= 0)
        {
            this.m_currentPage--;
            this.RefreshCurrentPage();
        }
    }

    /// <summary>
    /// Rebuilds the grid for m_currentPage, which covers indices page*15 to page*15+14; for
    /// example, page 1 of 20 users shows indices 15..19. Item handlers are detached before the
    /// children are destroyed so that the old items no longer call back.
    /// </summary>
    private void RefreshCurrentPage()
    {
        foreach (var item in this.m_UIFriendsItemsOnPage)
        {
            item.OnCheckboxClick -= this.HandleOnCheckboxClick;
        }

        Drameren.Tools.DestroyAllChildren(this.m_Grid.gameObject);
        this.m_UIFriendsItemsOnPage.Clear();

        int startindex = this.m_currentPage * this.m_maxUsersOnPage;
        for (int i = 0; i < m_maxUsersOnPage; i++)
        {
            if (startindex + i < m_SortedUsersList.Count())
            {
                var uiitem = UnityEngine.Object.Instantiate<UICallFriendItem>(this.m_ItemPrefab);
                if (uiitem != null)
                {
                    // The zero-padded index in the name, e.g. 000017, keeps object names ordered
                    // by list position.
                    uiitem.gameObject.name = (startindex + i).ToString("D6") + "_UICallFriendItem";
                    uiitem.transform.parent = this.m_Grid.transform;
                    uiitem.transform.localPosition = Vector3.zero;
                    uiitem.Init(m_SortedUsersList[startindex + i]);
                    // Restores the checkbox from the stored flag, so a selection made on another
                    // page or before a filter change still shows.
                    uiitem.m_CheckBox.isChecked = m_SortedUsersList[startindex + i].selected;
                    uiitem.OnCheckboxClick += this.HandleOnCheckboxClick;

                    m_UIFriendsItemsOnPage.Add(uiitem);
                }
            }
            else
            {
                // Past the end of the list; jumping i to the limit ends the loop.
                i = m_maxUsersOnPage;
            }
        }

        this.m_Grid.Reposition();
        this.m_Grid.repositionNow = true;
    }

    /// <summary>
    /// Case-insensitive substring filter. Matches are ordered by where the text occurs, and OrderBy
    /// is stable, so ties keep base order. For "an", "Anna" (index 0) comes before "Dan" (index 1).
    /// </summary>
    public void OnTextChanged(string text)
    {
        this.m_currentPage = 0;
        this.m_SortedUsersList.Clear();
        if (text.Count() == 0)
        {
            m_SortedUsersList.AddRange(m_BaseUsersList);
        }
        else
        {
            m_SortedUsersList.AddRange(this.m_BaseUsersList.Where(x => x.m_user.Name.ToLower().Contains(text.ToLower())).OrderBy(x => x.m_user.Name.ToLower().IndexOf(text.ToLower())));
        }

        // Integer division, then exact multiples step back one page. 31 users give 31/15 = 2, so
        // the last page is 2. 30 users also give 2, but since 15*2 - 30 == 0 it drops to 1. 0
        // users stay at page 0.
        m_LastPageIndex = m_SortedUsersList.Count / m_maxUsersOnPage;
        if ((m_maxUsersOnPage * m_LastPageIndex - m_SortedUsersList.Count == 0) & (m_LastPageIndex != 0))
        {
            m_LastPageIndex--;
        }
        this.RefreshCurrentPage();
    }

    /// <summary>
    /// Finds the friend by Id in the base list and sets the flag on the shared item; an unknown id
    /// is ignored.
    /// </summary>
    private void HandleOnCheckboxClick(string friendID, bool Check)
    {
        var user = m_BaseUsersList.Where(x => x.m_user.Id == friendID).FirstOrDefault();

        if (user != null)
        {
            user.selected = Check;
        }
    }

    /// <summary>
    /// Friends are taken by ascending Id and split into groups appended in this order: up to 8 with
    /// the game installed, up to 7 with an iOS device, everyone else, and last those already
    /// occupying this mine. Installed or iOS friends beyond their cap fall into the third group.
    /// </summary>
    private void CreateBaseFriendList()
    {
        m_BaseUsersList.Clear();

        List<CallFriendItem> m_WasOnlineReciever = new List<CallFriendItem>();
        List<CallFriendItem> m_iOSReciever = new List<CallFriendItem>();
        List<CallFriendItem> m_androidReciever = new List<CallFriendItem>();
        List<CallFriendItem> m_workingOnThisMine = new List<CallFriendItem>();

        foreach (var friend in FacebookManager.Instance.Friends.OrderBy(x => x.Id).ToList())
        {
            var tempitem = new CallFriendItem();
            tempitem.m_user = friend;
            // Friends with an occupation here go to the tail group whatever their other
            // properties.
            tempitem.workingAtMine = FacebookMineAdminManager.Instance.Occupations.Any(arg => arg.m_FacebookUserId == friend.Id);
            if (tempitem.workingAtMine)
            {
                m_workingOnThisMine.Add(tempitem);
                continue;
            }

            if (tempitem.m_user.Installed && m_WasOnlineReciever.Count() < m_maxFirstPageUsersInstalled)
            {
                m_WasOnlineReciever.Add(tempitem);
                continue;
            }
            if (tempitem.m_user.Devices != null)
            {
                if (tempitem.m_user.Devices.Any(arg => arg.Os == "iOS"))
                {
                    if (m_iOSReciever.Count() < m_maxUsersOnPage - m_maxFirstPageUsersInstalled)
                    {
                        m_iOSReciever.Add(tempitem);
                        continue;
                    }
                }
            }
            m_androidReciever.Add(tempitem);
        }
        m_BaseUsersList.AddRange(m_WasOnlineReciever);
        m_BaseUsersList.AddRange(m_iOSReciever);
        m_BaseUsersList.AddRange(m_androidReciever);
        m_BaseUsersList.AddRange(m_workingOnThisMine);

        m_SortedUsersList.AddRange(m_BaseUsersList);
        // Same last-page rule as in OnTextChanged.
        m_LastPageIndex = m_SortedUsersList.Count / m_maxUsersOnPage;

        if ((m_maxUsersOnPage * m_LastPageIndex - m_SortedUsersList.Count == 0) & (m_LastPageIndex != 0))
        {
            m_LastPageIndex--;
        }
    }

    /// <summary>
    /// Calls only the friends drawn on the current page, whatever their checkboxes say.
    /// </summary>
    private void OnCallAllButtonClick(UIBaseControl obj)
    {
        var tempList = new List<string>();
        foreach (var item in m_UIFriendsItemsOnPage)    
        {
            tempList.Add(item.m_friendItem.m_user.Id);
        }
        CallFriends(tempList);
    }

    /// <summary>
    /// Calls every selected friend in the base list, including those on other pages or hidden by
    /// the current filter.
    /// </summary>
    private void OnCallButtonClick(UIBaseControl obj)
    {
        var tempList = new List<string>();
        foreach (var user in m_BaseUsersList.Where(x => x.selected))
        {
            tempList.Add(user.m_user.Id);
        }
        CallFriends(tempList);
    }

    private void CallFriends(List<string> CallFriendList)
    {
        // An empty list sends nothing, but the window still closes.
        if (CallFriendList.Count() != 0)
        {
            FacebookMineAdminManager.Instance.SendHelpRequest(this.m_mineId, CallFriendList.ToArray());
        }
        this.CloseWindow();
    }

    private void CloseWindow()
    {
        this.Close();
    }

    private void OnCloseButtonClick(UIBaseControl obj)
    {
        this.CloseWindow();
    }
}
public class CallFriendItem
{
    public bool selected = false;
    public FacebookUser m_user;
    public bool workingAtMine = false;

    public CallFriendItem(){}
}
