/*
 * Lets the player staff a mine with the number of administrators it requires. On opening, it reads
 * the mine passed as context, resolves its resource and administrator items, computes the required
 * count and builds one slot per required administrator. Slots are filled first from accepted
 * friend help requests for that mine, then from administrator items in the inventory, and the rest
 * stay empty. Each slot change either applies the staffing and closes once no slot is empty, or
 * refreshes the other slots; applying sends the mine admin manager a retain profile with the
 * inventory item count and the friends' user ids.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using LorvoRiaUtils.Enumerations;

public class UIMineAdminWindow : UIBaseWindow, IDefaultButtonContainer, ITestScriptEntity
{

    [SerializeField]
    private UIBaseButton m_closeButton;

    [SerializeField]
    private UIBaseButton m_applyButton;

    [SerializeField]
    private UIBaseButton m_facebookButton;

    [SerializeField]
    private UIWindowCaption m_WindowLabel;

    [SerializeField]
    private UILabel m_facebookLabel;

    [SerializeField]
    private UILabel m_messageLabel;

    [SerializeField]
    private UILabel m_buttonLabel;

    [SerializeField]
    private UIAllignedGridPlus m_adminList;

    [SerializeField]
    private UIMineAdminItem m_mineAdminItemPrefab;

    [SerializeField]
    private GameObject m_ApplyContainer;

    [SerializeField]
    private GameObject m_InviteContainer;

    [SerializeField]
    private GameObject m_FacebookPanel;

    [SerializeField]
    private GameObject m_ReplacementPanel;

    private MineLogic m_Mine;

    private AdministratorItem m_AdministratorItem;
    
    /// <summary>
    /// Number of slots CreateAdminList builds; when it is below 1, OnFocused ends the mine's wait
    /// and closes the window.
    /// </summary>
    private int m_RequiredAdministratorsNumber;

    private List<UIMineAdminItem> m_mineAdminItems = new List<UIMineAdminItem>();

    public UIBaseButton DefaultButton
    {
        get
        {
            return m_applyButton;
        }
    }

    public List<UIMineAdminItem> MineAdminItems
    {
        get { return m_mineAdminItems; }
    }

    protected override void OnOpened(object context)
    {
        // Context must be a MineLogic, since the next line dereferences it without a check.
        m_Mine = context as MineLogic;
        ResourceItem resourceItem = PrefabData<ItemManager>.Instance.GetItem(m_Mine.ItemData.m_resourceItemId) as ResourceItem;
        m_AdministratorItem = PrefabData<ItemManager>.Instance.GetItem(resourceItem.m_AdministartorItemid) as AdministratorItem;
        m_RequiredAdministratorsNumber = MineManager.Instance.EvaluateRequiredMineAdministratorsNumber(resourceItem);

        // Runs after the lookups above because it reads m_AdministratorItem and
        // m_RequiredAdministratorsNumber.
        CreateAdminList();

        m_WindowLabel.text = LocMan.GetStrFormat("mine_admin_window_caption", LocMan.GetStr(m_Mine.ItemData.m_itemNameKey));

        m_closeButton.OnButtonClick += OnCloseButtonClick;
        m_facebookButton.OnButtonClick += OnFacebookButtonClick;
        m_applyButton.OnButtonClick += OnApplyButtonClick;

        // Checked after the slots are built; with zero required administrators the list is empty
        // and this is true, so only the apply container shows.
        var all = AllItemsWithAdministrator();

        m_InviteContainer.SetActive(!all);
        m_ApplyContainer.SetActive(all);

        if (!all)
        {
            // While a slot is empty, the Facebook panel shows where Facebook is available on the
            // platform and the replacement panel shows otherwise.
            m_FacebookPanel.SetActive(FacebookManager.AVAILABLE_ON_CURRENT_PLATFORM);
            m_ReplacementPanel.SetActive(!FacebookManager.AVAILABLE_ON_CURRENT_PLATFORM);
        }

    }

    protected override void OnClosed()
    {

        // Detaches OnItemChanged so the slots no longer call back into this window after it
        // closes.
        foreach (var adminTag1 in m_mineAdminItems)
        {
            if(adminTag1 != null)
            {
                adminTag1.OnChange -= OnItemChanged;
            }
        }

        m_closeButton.OnButtonClick -= OnCloseButtonClick;
        m_facebookButton.OnButtonClick -= OnFacebookButtonClick;
        m_applyButton.OnButtonClick -= OnApplyButtonClick;
    }

    protected override void OnFocused()
    {
        // Opening with no required administrators makes the window finish the wait and close
        // itself as soon as it gains focus.
        if (m_RequiredAdministratorsNumber < 1)
        {
            m_Mine.FinishWaitingForAdministrator();
            Close();
        }
    }

    private void CreateAdminList()
    {
        // Detaches the old slots before their objects are destroyed, so stale slots cannot trigger
        // OnItemChanged.
        foreach (var adminTag2 in m_mineAdminItems)
        {
            if (adminTag2 != null)
            {
                adminTag2.OnChange -= OnItemChanged;
            }
        }

        Drameren.Tools.DestroyAllChildren(m_adminList.transform);
        m_mineAdminItems.Clear();

        InventorySlot slot = InventoryManager.Instance.GetSlot(m_AdministratorItem.m_itemId);
        // Inventory count of the administrator item; these fill slots only after the friend slots.
        int inGameAdminsNumber = slot.Amount;

        AcceptedOutcomeMineHelpRequest[] acceptedOutcomeRequests = FacebookMineAdminManager.Instance.AcceptedOutcomeRequests
            .Where(arg => arg.MineId == m_Mine.Id)
            .ToArray();

        // Example: 4 required, 1 accepted request and 2 items in the inventory give slot 0
        // FriendAdmin, slots 1 and 2 InGameAdmin (i - 1 < 2), and slot 3 Empty.
        for (int i = 0; i < m_RequiredAdministratorsNumber; i++)
        {
            UIMineAdminItem adminTag = Instantiate(m_mineAdminItemPrefab);
            adminTag.transform.parent = m_adminList.transform;
            adminTag.transform.localPosition = Vector3.zero;

            m_mineAdminItems.Add(adminTag);

            if (i < acceptedOutcomeRequests.Length)
            {
                adminTag.Init(m_Mine, m_AdministratorItem, acceptedOutcomeRequests[i], UIMineAdminItem.State.FriendAdmin);
            }
            else if ((i - acceptedOutcomeRequests.Length) < inGameAdminsNumber)
            {
                adminTag.Init(m_Mine, m_AdministratorItem, null, UIMineAdminItem.State.InGameAdmin);
            }
            else
            {
                adminTag.Init(m_Mine, m_AdministratorItem, null, UIMineAdminItem.State.Empty);
            }

            adminTag.OnChange += OnItemChanged;
            adminTag.m_infoButton.OnButtonClick += OnInfoButtonClick;
        }
        
        // Asks the grid to lay out the newly parented slots.
        m_adminList.repositionNow = true;
    }

	void OnItemChanged(UIMineAdminItem sender)
    {
        // Filling the last empty slot applies and closes at once; otherwise every slot except the
        // sender, which raised the change, is refreshed.
        if (AllItemsWithAdministrator())
        {
            ApplyAdministartors();

            Close();
        }
        else
        {
            foreach (var adminTag3 in m_mineAdminItems)
            {
                if (adminTag3 != sender)
                {
                    adminTag3.Refresh();
                }
            }
        }
    }

    private bool AllItemsWithAdministrator()
    {

        // Returns true for an empty list.
        foreach (var adminTag4 in m_mineAdminItems)
        {
            if (adminTag4.m_State == UIMineAdminItem.State.Empty)
            {
                return false;
            }
        }

        return true;
    }

    private void ApplyAdministartors()
    {

        int itemsNeeded = 0;
        List<string> facebookUserIdsList = new List<string>();
        // InGameAdmin slots add to the item count and FriendAdmin slots with friend data add a
        // user id; any other slot ends the method without retaining anything.
        foreach (var adminTag5 in m_mineAdminItems)
        {
            if (adminTag5.m_State == UIMineAdminItem.State.InGameAdmin)
            {
                ++itemsNeeded;
            }
            else if (adminTag5.m_FriendAdmin != null && adminTag5.m_State == UIMineAdminItem.State.FriendAdmin)
            {
                facebookUserIdsList.Add(adminTag5.m_FriendAdmin.FacebookUserId);
            }
            else
            {
                return;
            }
        }

        RetainMineAdminProfile profile = new RetainMineAdminProfile();
        profile.m_MineId = m_Mine.Id;
        profile.m_AdministratorItemId = m_AdministratorItem.m_itemId;
        // Example: two InGameAdmin slots and one FriendAdmin slot give an amount of 2 and one user
        // id.
        profile.m_AdministratorItemsAmount = itemsNeeded;
        profile.m_AdministratorFacebookUserIds = facebookUserIdsList;

        FacebookMineAdminManager.Instance.StartRetainingMine(profile);
    }



	void OnInfoButtonClick(UIBaseControl obj)
	{
        // Contracts whose completion rewards include the administrator item, i.e. ways to earn
        // more administrators.
        ContractItem[] acceptableContracts = PrefabData<ItemManager>.Instance
            .GetItems<ContractItem>(true)
            .Where(c => c.m_completeRewards.ContainsItem(m_AdministratorItem.m_itemId))
            .ToArray();

        // Available, working mines that currently offer any of those contracts.
        var minesToHiglight = MineManager.Instance.Mines
            .Where(mine => mine.IsAvailable && mine.State == MineState.Working && mine.GetAvailableContractsData().Any(mc => acceptableContracts.Any(c => c.m_itemId == mc.m_itemId)))
            .ToList();

        Close();

        // The mine list is built before Close, and the highlight is deferred through the delayed
        // action controller.
        DelayedActionController.Instance.SetDelayedAction(() =>
        {
            Guide.HiglightMines(minesToHiglight);
        });
 
	}

    private void OnCloseButtonClick(UIBaseControl obj)
    {
        Close();
    }

    private void OnFacebookButtonClick(UIBaseControl obj)
    {
        // Opens the friends window for this mine only if permission is granted and the friend list
        // is not empty; otherwise nothing happens.
        FacebookManager.Instance.EnsureFriendsPermissionGranted((granted) =>
            {
                if (granted)
                {
                    if (FacebookManager.Instance.Friends.Count > 0)
                    {
                        var context = new UICallFriendsWindow.Context() { m_mineId = m_Mine.Id };

                        WindowsManager.Instance.OpenWindow("UICallFriendsWindow", context, true, false);
                    }
                }
            });
    }

    private void OnApplyButtonClick(UIBaseControl obj)
    {
        // Closes even if ApplyAdministartors returned early because a slot was not filled.
        ApplyAdministartors();

        Close();
    }

    /// <summary>
    /// Only ButtonBuyAdministrator is handled and returns true; every other component returns
    /// false.
    /// </summary>
    public bool CallEvent(ComponentId componentIdentifier, UIEventId eventIdentifier, int itemId)
    {
        if (componentIdentifier == ComponentId.ButtonBuyAdministrator)
        {
            if (m_applyButton.isActiveAndEnabled)
            {
                // The event's string value is sent as a message to the apply button while it is
                // active.
                m_applyButton.SendMessage(eventIdentifier.GetStringValue());
            }
            else
            {
                foreach (var adminItem in m_mineAdminItems)
                {
                    // Otherwise the event goes to every slot, with item id 0.
                    adminItem.CallEvent(ComponentId.ButtonBuyAdministrator, eventIdentifier, 0);
                }
            }

            return true;
        }

        return false;
    }
}
