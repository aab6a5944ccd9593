/*
 * Shows a paged, name-filterable list of Facebook users supplied through ContextData, lets the
 * player tick which ones to include, and passes the chosen ids to the caller's callback. OnOpened
 * builds a fixed pool of eight item views and wires the buttons and drag controllers; paging and
 * filtering only rebind those views to another slice of m_DisplayingFacebookUsers. Selection lives
 * in m_SelectedFacebookUserIds rather than in the views, so it survives page turns and filter
 * changes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class UISelectFriendsWindow : UIBaseWindow
{
    public UISelectFriendsWindowItem m_ItemPrefab;
    public UIGrid m_Grid;
    public UILabel m_WindowCaptionLabel;
    public UILabel m_MessageLabel;
    public UILabel m_ActionButtonLabel;
    public UILabel m_NoActionButtonLabel;
    public UIBaseButton m_CloseButton;
    public UIBaseButton m_SelectButton;
    public UIBaseButton m_DeselectButton;
    public UIBaseButton m_ActionButton;
    public UIBaseButton m_NoActionButton;
    public UIBaseButton m_PrevPageButton;
    public UIBaseButton m_NextPageButton;
    public UIInput m_FilterInput;

    public List<DragController> m_DragControllers = new List<DragController>();

    private const int ITEMS_PER_PAGE = 8;
    private const float FILTER_DELAY = 1.0f;

    private System.Action<List<string>> m_Action;
    private List<FacebookUser> m_FacebookUsers = new List<FacebookUser>();
    /// <summary>
    /// Users whose ids are listed here are still displayed, but their checkbox is hidden and
    /// SelectAll skips them.
    /// </summary>
    private List<string> m_UnavailableFacebookUserIds = new List<string>();
    private List<string> m_SelectedFacebookUserIds = new List<string>();
    private List<FacebookUser> m_DisplayingFacebookUsers = new List<FacebookUser>();
    private List<UISelectFriendsWindowItem> m_Items = new List<UISelectFriendsWindowItem>();
    private int m_PageNumber;
    private string m_FilterString;
    /// <summary>
    /// Seconds left before the filter text is applied; it is reset to FILTER_DELAY on each text
    /// change, so the filter runs one second after typing stops.
    /// </summary>
    private float m_FilterTimer;

    public int MaxPageNumber
    {
        get
        {
            // Last valid zero-based page index: 17 users give ceil(17 / 8) - 1 = 2, and an empty
            // list gives -1, raised to 0.
            return Mathf.Max(Mathf.CeilToInt(m_DisplayingFacebookUsers.Count / (float)ITEMS_PER_PAGE) - 1, 0);
        }
    }

    public int PageNumber
    {
        get { return m_PageNumber; }
        set
        {
            // Clamping makes stepping past the first or last page a no-op, and RefreshItems runs
            // only when the page actually changes.
            int newValue = Mathf.Clamp(value, 0, MaxPageNumber);
            if (m_PageNumber != newValue)
            {
                m_PageNumber = newValue;
                RefreshItems();
            }
        }
    }

    protected override void OnOpened(object contextObject)
    {
        base.OnOpened(contextObject);

        ContextData context = contextObject as ContextData;

        m_Action = context.m_Action;
        m_FacebookUsers = context.m_FacebookUsers;
        m_UnavailableFacebookUserIds = context.m_UnavailableFacebookUserIds;

        m_WindowCaptionLabel.text = context.m_WindowCaptionText;
        m_MessageLabel.text = context.m_WindowMessageText;
        m_ActionButtonLabel.text = context.m_ActionButtonText;
        m_NoActionButtonLabel.text = context.m_ActionButtonText;

        m_CloseButton.OnButtonClick += OnCloseButtonClicked;
        m_SelectButton.OnButtonClick += OnSelectButtonClicked;
        m_DeselectButton.OnButtonClick += OnDeselectButtonClicked;
        m_ActionButton.OnButtonClick += OnActionButtonClicked;
        m_PrevPageButton.OnButtonClick += OnPrevButtonClicked;
        m_NextPageButton.OnButtonClick += OnNextButtonClicked;
        
        // The same eight views serve every page; the names 000000 to 000007 sort in creation
        // order.
        for (int i = 0; i < ITEMS_PER_PAGE; ++i)
        {
            UISelectFriendsWindowItem item = CreateItem();
            item.gameObject.name = i.ToString("D6");
            item.SelectionChange += OnItemSelectionChanged;
            var dragController = item.GetComponentInChildren<DragController>();
            if (dragController != null)
            {
                m_DragControllers.Add(dragController);
            }
            m_Items.Add(item);
        }

        foreach (var dragController in m_DragControllers)
        {
            dragController.OnMoveRight += MoveRight;
            dragController.OnMoveLeft += MoveLeft;
        }

        // Order matters: the displayed list must exist before RefreshItems slices it, and
        // SelectAll must run before RefreshItems so each view shows its row as ticked.
        RefreshDisplayingFriends();
        SelectAll();
        RefreshItems();
        RefreshButtons();
    }

    /// <summary>
    /// Runs whenever an item's Selected is assigned, including by RefreshItems; a view with no user
    /// only refreshes the buttons. Adding is guarded so an id is never listed twice.
    /// </summary>
    private void OnItemSelectionChanged(UISelectFriendsWindowItem sender)
    {
        if (sender.FacebookUser != null)
        {
            if (sender.Selected)
            {
                if (!m_SelectedFacebookUserIds.Contains(sender.FacebookUser.Id))
                {
                    m_SelectedFacebookUserIds.Add(sender.FacebookUser.Id);
                }
            }
            else
            {
                m_SelectedFacebookUserIds.Remove(sender.FacebookUser.Id);
            }
        }

        RefreshButtons();
    }

    private void Update()
    {
        // On the first frame m_FilterString is still null, so any non-null input text, even an
        // empty one, counts as a change and schedules one ApplyFilter a second later.
        if (m_FilterString != m_FilterInput.text)
        {
            m_FilterString = m_FilterInput.text;
            m_FilterTimer = FILTER_DELAY;
        }
        else if (m_FilterTimer > 0)
        {
            m_FilterTimer -= Time.deltaTime;
            if (m_FilterTimer <= 0)
            {
                ApplyFilter();
            }
        }
    }

    private void OnCloseButtonClicked(UIBaseControl sender)
    {
        Close();
    }

    private void OnActionButtonClicked(UIBaseControl sender)
    {
        // Does nothing with an empty selection; otherwise the window closes before the callback
        // receives the window's own selected id list.
        if (m_SelectedFacebookUserIds.Count > 0)
        {
            Close();

            if (m_Action != null)
            {
                m_Action(m_SelectedFacebookUserIds);
            }
        }
    }

    private void OnSelectButtonClicked(UIBaseControl sender)
    {
        SelectAll();
        RefreshItems();
        RefreshButtons();
    }

    private void OnDeselectButtonClicked(UIBaseControl sender)
    {
        SelectNone();
        RefreshItems();
        RefreshButtons();
    }

    private void OnNextButtonClicked(UIBaseControl sender)
    {
        MoveRight();
    }

    private void MoveRight()
    {
        ++PageNumber;
    }

    private void OnPrevButtonClicked(UIBaseControl sender)
    {
        MoveLeft();
    }
    private void MoveLeft()
    {
        --PageNumber;
    }

    private void SelectAll()
    {
        m_SelectedFacebookUserIds.Clear();

        foreach (var user in m_FacebookUsers)
        {
            if (!m_UnavailableFacebookUserIds.Contains(user.Id))
            {
                m_SelectedFacebookUserIds.Add(user.Id);
            }
        }
    }

    private void SelectNone()
    {
        m_SelectedFacebookUserIds.Clear();
    }

    private void RefreshButtons()
    {
        bool hasSelection = m_SelectedFacebookUserIds.Count > 0;

        m_DeselectButton.gameObject.SetActive(hasSelection);
        m_SelectButton.gameObject.SetActive(!hasSelection);
        m_ActionButton.gameObject.SetActive(hasSelection);
        m_NoActionButton.gameObject.SetActive(!hasSelection);
    }

    private void ApplyFilter()
    {
        // The field is set directly instead of through PageNumber, whose clamp and change check
        // would still use the old filtered list and could skip the refresh; RefreshItems below
        // always runs.
        m_PageNumber = 0;
        RefreshDisplayingFriends();
        RefreshItems();
    }

    private void RefreshDisplayingFriends()
    {
        IEnumerable<FacebookUser> facebookUsers;

        if (string.IsNullOrEmpty(m_FilterString))
        {
            facebookUsers = m_FacebookUsers;
        }
        else
        {
            string upperFilterString = m_FilterString.ToUpper();
            // Matching is case-insensitive because both the name and the filter are upper-cased;
            // the query is lazy and is evaluated by AddRange below.
            facebookUsers = m_FacebookUsers.Where(arg => arg.Name.ToUpper().Contains(upperFilterString));
        }

        m_DisplayingFacebookUsers.Clear();
        m_DisplayingFacebookUsers.AddRange(facebookUsers);
    }

    private void RefreshItems()
    {
        // Page 2 starts at user 16, so the eight views cover indices 16 to 23; slots past the end
        // of the list are hidden and cleared.
        int offset = Mathf.Max(PageNumber * ITEMS_PER_PAGE, 0);

        for (int i = 0; i < m_Items.Count; ++i)
        {
            int index = offset + i;

            if (index < m_DisplayingFacebookUsers.Count)
            {
                FacebookUser facebookUser = m_DisplayingFacebookUsers[index];

                m_Items[i].gameObject.SetActive(true);

                // FacebookUser is assigned before Selected because setting Selected calls
                // OnItemSelectionChanged with the view's current user; the value comes from the
                // list, so that call leaves the list unchanged.
                m_Items[i].FacebookUser = facebookUser;
                m_Items[i].Available = !m_UnavailableFacebookUserIds.Contains(facebookUser.Id);
                m_Items[i].Selected = m_SelectedFacebookUserIds.Contains(facebookUser.Id);
            }
            else
            {
                m_Items[i].gameObject.SetActive(false);

                // Clearing the user first means the Selected = false below cannot remove the id of
                // the user this view showed on the previous page.
                m_Items[i].FacebookUser = null;
                m_Items[i].Available = true;
                m_Items[i].Selected = false;
            }
        }
    }

    private UISelectFriendsWindowItem CreateItem()
    {
        UISelectFriendsWindowItem item = (UISelectFriendsWindowItem)Instantiate(m_ItemPrefab);

        // Assigning transform.parent keeps the world transform, so local position and scale are
        // reset to place the view under the grid.
        item.transform.parent = m_Grid.transform;
        item.transform.localPosition = Vector3.zero;
        item.transform.localScale = Vector3.one;

        return item;
    }

    public class ContextData
    {
        public string m_WindowCaptionText;
        public string m_WindowMessageText;
        public string m_ActionButtonText;
        public List<FacebookUser> m_FacebookUsers;
        public List<string> m_UnavailableFacebookUserIds;
        public Action<List<string>> m_Action;
    }
}
