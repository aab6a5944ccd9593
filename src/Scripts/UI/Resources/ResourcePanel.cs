/*
 * Drives a slide-out resource list with a header that shows one selected resource. Nothing is
 * wired until GameManager raises Started. OnGameStarted then sizes the open position from the
 * number of visible resources, selects the first one by sort index, builds one grid entry per
 * non-money resource and subscribes to inventory changes. Selecting, inventory events and the info
 * button all refresh the same header label and progress fill. One toggle handler moves the list
 * between its two positions and swaps the arrow and slide-button visuals, and Open and Close call
 * it only when a change is needed.
 */
using System.Linq;
using UnityEngine;

public class ResourcePanel : MonoBehaviour
{
    /// <summary>
    /// Only the y value is overwritten in OnGameStarted; x and z stay as set on the component.
    /// </summary>
    public Vector3 m_OpenResourcePanelPosition;
    public Vector3 m_CloseResourcePanelPosition;

    public UIBaseButton m_ResourceListPanelButton;
    public UIBaseButton m_ResourcePanelButton;
    public UIBaseButton m_ResourceInfoButton;

    public Transform m_ResourceListPanel;
    public UIGridPlus m_ResourceGrid;

    public GameObject m_ResourceItemPrefab;

    public GameObject m_ArrowUp;
    public GameObject m_ArrowDown;

    public UIBaseImage m_SelectedResourceIcon;
    public UILabel m_SelectedResourceAmountLabel;
    public UIBaseButton m_AddResourceButton;

    public GameObject m_OpenSlideButton;
    public GameObject m_CloseSlideButton;
    public UISprite m_ProgressSprite;

    public UIResourceInfo m_info;

    /// <summary>
    /// Zero means nothing selected yet; the first sorted item replaces it in OnGameStarted.
    /// </summary>
    private int m_SelectedResourceId;

    public bool IsResourcePanelOpened { get; private set; }

    void Start()
    {
        // Defers all setup until the game has started.
        GameManager.Instance.Started += OnGameStarted;
    }

    void OnGameStarted()
    {
        // The panel always starts closed, and the visuals below are set to match that state.
        m_ResourceListPanel.localPosition = m_CloseResourcePanelPosition;
        m_ArrowUp.SetActive(false);
        m_ArrowDown.SetActive(true);

        IsResourcePanelOpened = false;

        m_ResourceListPanelButton.OnButtonClick += OnResourceListPanelButtonClick;
        m_ResourcePanelButton.OnButtonClick     += OnResourceListPanelButtonClick;

        m_ResourceInfoButton.OnButtonClick += OnResourceInfoButtonClick;

        m_OpenSlideButton.SetActive(!IsResourcePanelOpened);
        m_CloseSlideButton.SetActive(IsResourcePanelOpened);

        m_AddResourceButton.OnButtonClick += OnAddResourceButtonClick;

        // All three inventory events share one handler, which ignores slots other than the
        // selected one.
        InventoryManager.Instance.OnItemAdd    += OnResourceChange;
        InventoryManager.Instance.OnItemRemove += OnResourceChange;
        InventoryManager.Instance.OnBonusChange += OnResourceChange;

        // Deferred LINQ query: the filter runs again for Count and again for the sorted loop.
        var items = PrefabData<ItemManager>.Instance.GetItems<ResourceItem>(true).Where(r => !r.m_ShopHide && r.CheckUnlockLocation(null) && r.IsAvailable());
        // Each visible item lowers the open position by 70 below the closed one, plus 20 more,
        // e.g. 3 items with closed y = 0 give open y = -230.
        m_OpenResourcePanelPosition.y = items.Count() * -70 + m_CloseResourcePanelPosition.y - 20;

        items = items.OrderBy(r => r.m_sortIndex);

        foreach (var item in items)
        {
            // Only the first item in sort order is selected, even when it is money, which gets no
            // grid entry.
            if (m_SelectedResourceId == 0)
            {
                m_SelectedResourceId = item.m_itemId;
                m_SelectedResourceIcon.TextureId = item.m_itemId;

                var slot = InventoryManager.Instance.GetSlot(item.m_itemId);
                if (slot != null)
                {
                    if (slot.AmountLimitEnabled)
                    {
                        // With a limit the label shows amount over limit, e.g. "40 / 100", and the
                        // fill below becomes 0.4.
                        m_SelectedResourceAmountLabel.text = string.Format("{0} / {1}", slot.Amount, slot.AmountLimit);
                    }
                    else
                    {
                        m_SelectedResourceAmountLabel.text = slot.Amount.ToString();
                    }

                    if (m_ProgressSprite != null)
                    {
                        // Float division clamped to 0..1, so amounts over the limit show a full
                        // bar.
                        m_ProgressSprite.fillAmount = Mathf.Clamp01((float)slot.Amount / slot.AmountLimit);
                    }
                }
            }

            // Money still counts toward the open height above but gets no row in the grid.
            if (item.m_ResourceType != ResourceType.Money)
            {
                var resourceItem = Drameren.Tools.Instantiate(m_ResourceItemPrefab, m_ResourceGrid.gameObject);
                if (resourceItem != null)
                {
                    var resourcePanelItem = resourceItem.GetComponent<UIResourcePanelItem>();
                    if (resourcePanelItem != null)
                    {
                        resourcePanelItem.ItemId = item.m_itemId;
                        resourcePanelItem.OnResourceButtonClick += OnResourceButtonClick;
                        resourcePanelItem.OnSearchButtonClick += OnSerchButtonCick;
                    }
                }
            }
        }

        // Asks the grid to lay out the new children.
        m_ResourceGrid.repositionNow = true;
    }

    private void OnResourceInfoButtonClick(UIBaseControl obj)
    {
        // Reuses the selection handler so the info panel opens for the current resource.
        OnResourceButtonClick(m_SelectedResourceId);
    }

    private void OnSerchButtonCick(int ItemID)
    {
        // Windows are closed first, and the search itself runs later through the delayed action.
        WindowsManager.Instance.CloseAllWindows();
        
        DelayedActionController.Instance.SetDelayedAction(() =>
                                                           {
                                                               Guide.FindResource(ItemID, false);
                                                           });
        
    }

    private void OnAddResourceButtonClick(UIBaseControl obj)
    {
        // Opens the shop on its resources section.
        WindowsManager.Instance.OpenWindow("UIShopWindow", new UIShopWindow.Context() {m_ShopSection = ShopSection.Resources}, true, false);
    }

    /// <summary>
    /// Selecting a resource refreshes the info panel when present; if the resource has no inventory
    /// slot, the label and fill keep their old values.
    /// </summary>
    void OnResourceButtonClick(int ItemID)
    {
        if(m_info != null)
        {
            m_info.Init(ItemID);
        }

        m_SelectedResourceIcon.TextureId = ItemID;
        var slot = InventoryManager.Instance.GetSlot(ItemID);
        m_SelectedResourceId = ItemID;

        if (slot != null)
        {
            if (slot.AmountLimitEnabled)
            {
                m_SelectedResourceAmountLabel.text = string.Format("{0} / {1}", slot.Amount, slot.AmountLimit);
            }
            else
            {
                m_SelectedResourceAmountLabel.text = slot.Amount.ToString();
            }

            if (m_ProgressSprite != null)
            {
                m_ProgressSprite.fillAmount = Mathf.Clamp01((float)slot.Amount / slot.AmountLimit);
            }
        }
    }

    void OnResourceChange(InventorySlot slot, int amount)
    {
        // Events for other resources are ignored, so only the selected one's display changes.
        if (m_SelectedResourceId == slot.ItemId)
        {
            if (slot.AmountLimitEnabled)
            {
                m_SelectedResourceAmountLabel.text = string.Format("{0} / {1}", slot.Amount, slot.AmountLimit);
            }
            else
            {
                m_SelectedResourceAmountLabel.text = slot.Amount.ToString();
            }

            if (m_ProgressSprite != null)
            {
                m_ProgressSprite.fillAmount = Mathf.Clamp01((float)slot.Amount / slot.AmountLimit);
            }
        }
    }

    void OnResourceListPanelButtonClick(UIBaseControl obj)
    {
        // The target is chosen from the state before the flag flips: closed moves to the open
        // position and open moves to the closed one.
        Vector3 targetPosition = IsResourcePanelOpened ? m_CloseResourcePanelPosition : m_OpenResourcePanelPosition;
        m_ResourceListPanel.SavedDOLocalMove(targetPosition, 0.5f);

        // The flag flips when the move starts, so IsResourcePanelOpened reports the target state
        // during the move.
        IsResourcePanelOpened = !IsResourcePanelOpened;

        m_ArrowUp.SetActive(IsResourcePanelOpened);
        m_ArrowDown.SetActive(!IsResourcePanelOpened);

        m_OpenSlideButton.SetActive(!IsResourcePanelOpened);
        m_CloseSlideButton.SetActive(IsResourcePanelOpened);
    }

    public void Open()
    {
        if (!IsResourcePanelOpened)
        {
            // The handler ignores its argument, so null is passed when no button was clicked.
            OnResourceListPanelButtonClick(null);
        }
    }

    public void Close()
    {
        if (IsResourcePanelOpened)
        {
            OnResourceListPanelButtonClick(null);
        }
    }
}
