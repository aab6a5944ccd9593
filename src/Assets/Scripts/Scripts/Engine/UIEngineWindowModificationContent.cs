/*
 * Drives the modification tab of the engine window: a selector lists modification items and a
 * panel shows the state of the selected one. Data may be a TransportEngine, a TransportItem or
 * anything else. RefreshPanel picks the panel state from the data and the selection, and it runs
 * again on data change, selection change and the engine's upgrade event. The panel's buttons
 * install the next modification, jump to the research window, or step the selection back one item.
 * A one-shot guide, started by StartGuideInstallingModification, places pointers first on the
 * target item and then on the button the player should press.
 */
using System.Linq;
using UnityEngine;

public class UIEngineWindowModificationContent : UIDataWidget<object>
{
    #region Fields

    [SerializeField]
    private UIEngineWindowModificationSelector m_ModificationSelector;
    [SerializeField]
    private UIEngineWindowModificationPanel m_ModificationPanel;

    /// <summary>
    /// Pending guide target and camera. Both are set together in StartGuideInstallingModification
    /// and cleared together in GuideInstallModification, so the guidance runs once.
    /// </summary>
    private EngineModificationItem m_ModificationItemToGuideTo = null;
    private Camera m_GuidePointersCamera = null;

    #endregion

    #region Properties

    public UIEngineWindowModificationSelector Selector
    {
        get { return m_ModificationSelector; }
    }

    public UIEngineWindowModificationPanel Panel
    {
        get { return m_ModificationPanel; }
    }

    #endregion

    #region Methods

    private void OnDisable()
    {
        // Clears the selection so the tab opens with nothing selected next time.
        Selector.SelectModificationItem(null);
    }

    protected override void OnInitialize()
    {
        base.OnInitialize();

        Selector.SelectedModificationItemChange += OnSelectedModificationItemChanged;

        Panel.InstallButton.OnButtonClick += OnUpgradeButtonClicked;
        Panel.RedirectResearchButton.OnButtonClick += OnRedirectResearchButtonClicked;
        Panel.RedirectModificationButton.OnButtonClick += OnRedirectModificationButtonClicked;
    }

    protected override void OnDataChanging()
    {
        base.OnDataChanging();

        // Paired with the subscription in OnDataChanged so only the engine currently shown raises
        // refreshes here.
        if (Data is TransportEngine)
        {
            ((TransportEngine)Data).Modification.UpgradeEvent -= OnEngineModificationChanged;
        }
    }

    protected override void OnDataChanged()
    {
        base.OnDataChanged();

        if (Data is TransportEngine)
        {
            ((TransportEngine)Data).Modification.UpgradeEvent += OnEngineModificationChanged;
        }

        Selector.Data = Data;

        RefreshPanel();
    }

    private void OnEngineModificationChanged(EngineModification sender)
    {
        Selector.Refresh();
        RefreshPanel();
    }

    private void OnSelectedModificationItemChanged(UIEngineWindowModificationSelector sender, EngineModificationItem selectedItem)
    {
        RefreshPanel();

        // While a guide is pending, selecting the target advances it to the install step, and
        // selecting anything else leaves the pointers in place. With no guide pending, any
        // selection change removes all pointers.
        if (m_ModificationItemToGuideTo != null && m_GuidePointersCamera != null)
        {
            if (selectedItem != null && selectedItem.m_itemId == m_ModificationItemToGuideTo.m_itemId)
            {
                GuideInstallModification();
            }
        }
        else
        {
            // remove all guide pointers
            GUIManager guiManager = GUIManager.Instance;
            if (guiManager != null && guiManager.m_Pointer != null)
            {
                guiManager.m_Pointer.RemoveAllPointers();
            }
        }
    }

    /// <summary>
    /// Chooses a panel state. Example: with the engine at level 2, a researched item for level 3
    /// shows the install state, while a researched item for level 5 shows the researched state
    /// naming the item before it.
    /// </summary>
    private void RefreshPanel()
    {
        if (Data is TransportEngine)
        {
            TransportEngine engine = Data as TransportEngine;

            // Installed is checked before research, so an installed item never shows a research
            // prompt.
            if (Selector.SelectedItem == null) { Panel.DisplayEmptyState(); }
            else if (engine.Modification.IsModificationInstalled(Selector.SelectedItem)) { Panel.DisplayInstalledState(Selector.SelectedItem); }
            else if (!Selector.SelectedItem.CheckUnlockResearches(null)) { Panel.DisplayUnresearchedState(Selector.SelectedItem); }
            else
            {
                // researched and not installed
                EngineModificationItem nextModificationItem = engine.Modification.GetModificationItemForLevel(engine.Modification.Level + 1);
                // The selected item must be the very object returned for the next level, not
                // merely an equal one.
                if (nextModificationItem != null && ReferenceEquals(nextModificationItem, Selector.SelectedItem)) { Panel.DisplayInstallState(Selector.SelectedItem); }
                else
                {
                    EngineModificationItem previousModificationItem = engine.Modification.GetPreviousModificationItemForItem(Selector.SelectedItem);

                    Panel.DisplayResearchedState(Selector.SelectedItem, previousModificationItem);
                }
            }
        }
        else if (Data is TransportItem)
        {
            Panel.DisplayPreviewState();
        }
        else
        {
            Panel.DisplayEmptyState();
        }
    }

    private void OnUpgradeButtonClicked(UIBaseControl sender)
    {
        if (Data is TransportEngine)
        {
            UpgradeEngine(Data as TransportEngine);
        }
    }

    private void UpgradeEngine(TransportEngine engine)
    {
        OptionalOut<GameError> error = new OptionalOut<GameError>();
        bool result = TransportManager.Instance.ModificationController.UpgradeEngine(engine, error);

        if (result)
        {
            SoundManager.Instance.PlaySound("sfx_012");
        }
        else
        {
            // On failure the error goes to GameErrorHandler. If the handler reports Recovered, the
            // whole upgrade is retried with the same engine, and that retry can fail and recurse
            // again.
            GameErrorHandler.Handle(error.Value, (handleResult) =>
            {
                if (handleResult == GameErrorHandleResult.Recovered)
                {
                    UpgradeEngine(engine);
                }
            });
        }
    }

    private void OnRedirectResearchButtonClicked(UIBaseControl sender)
    {
        if (Selector.SelectedItem != null)
        {
            Research needResearch = null;
            // Picks the first lock research that exists and is not yet researched, the same rule
            // the panel's GetModificationResearchName uses for its message. If none qualifies, the
            // click does nothing.
            if (Selector.SelectedItem.m_LockParametersEx.m_Researches.Length > 0)
            {
                foreach (int researchId in Selector.SelectedItem.m_LockParametersEx.m_Researches)
                {
                    Research need = ResearchManager.Instance.FindResearch(researchId);
                    if (need != null && need.State != ResearchState.Researched)
                    {
                        // yes
                        needResearch = need;
                        break;
                    }
                }
            }

            if (needResearch != null)
            {
                // window
                WindowsManager.Instance.CloseAllWindows();

                // open research
                UIResearchWindow.ContextData context = new UIResearchWindow.ContextData();
                context.m_FocusResearchItemId = needResearch.Item.m_itemId;
                WindowsManager.Instance.OpenWindow("UIResearchWindow", context, true, false);
            }
        }
    }

    private void OnRedirectModificationButtonClicked(UIBaseControl sender)
    {
        if (Selector.SelectedItem != null)
        {
            // Steps back one item in the selector's list. An index of 0 (first item) or -1 (not in
            // the list) does nothing.
            int selectedItemIndex = Selector.Items.IndexOf(Selector.SelectedItem);
            if (selectedItemIndex > 0)
            {
                EngineModificationItem modificationItem = Selector.Items[selectedItemIndex - 1];
                Selector.SelectModificationItem(modificationItem);
            }
        }
    }

    public void StartGuideInstallingModification(int itemId, Camera pointersCamera)
    {
        if (itemId > 0 && pointersCamera != null)
        {
            // First throws InvalidOperationException if no engine modification item has this id.
            m_ModificationItemToGuideTo = PrefabData<ItemContainer>.Instance.m_EngineModificationItems.First(i => i.m_itemId == itemId);
            m_GuidePointersCamera = pointersCamera;

            GuideModificationSelection();
        }
    }

    private void GuideModificationSelection()
    {
        if (m_ModificationItemToGuideTo != null && m_GuidePointersCamera != null)
        {
            // If the target is not selected yet, the pointer goes on it in the selector. Otherwise
            // the guide skips straight to pointing at a panel button.
            if (Selector.SelectedItem == null || Selector.SelectedItem.m_itemId != m_ModificationItemToGuideTo.m_itemId)
            {
                Selector.ShowPointerOnModificationItem(m_ModificationItemToGuideTo, m_GuidePointersCamera);
            }
            else
            {
                GuideInstallModification();
            }
        }
    }

    private void GuideInstallModification()
    {
        if (m_ModificationItemToGuideTo != null && m_GuidePointersCamera != null)
        {
            if (Data is TransportEngine)
            {
                TransportEngine engine = Data as TransportEngine;
                if (!engine.Modification.IsModificationInstalled(m_ModificationItemToGuideTo))
                {
                    // focus on redirect buttons / install
                    GUIManager.Instance.m_Pointer.RemoveAllPointers();
                    // If the item is researched, the pointer goes on the install button when the
                    // selected item is the next level, or else on the button that steps back to an
                    // earlier item. If it is unresearched, the pointer goes on the research
                    // redirect button.
                    if (m_ModificationItemToGuideTo.CheckUnlockResearches(null))
                    {
                        EngineModificationItem nextModificationItem = engine.Modification.GetModificationItemForLevel(engine.Modification.Level + 1);
                        if (nextModificationItem != null && ReferenceEquals(nextModificationItem, Selector.SelectedItem))
                        {
                            GUIManager.Instance.m_Pointer.ShowPointer(Panel.InstallButton.transform, Vector3.zero, m_GuidePointersCamera, this, 5.0f);
                        }
                        else
                        {
                            GUIManager.Instance.m_Pointer.ShowPointer(Panel.RedirectModificationButton.transform, Vector3.zero, m_GuidePointersCamera, this, 5.0f);
                        }
                    }
                    else
                    {
                        GUIManager.Instance.m_Pointer.ShowPointer(Panel.RedirectResearchButton.transform, Vector3.zero, m_GuidePointersCamera, this, 5.0f);
                    }
                }
            }

            // Cleared even when Data is not a TransportEngine or the target is already installed,
            // which ends the guide.
            m_ModificationItemToGuideTo = null;
            m_GuidePointersCamera = null;
        }
    }

    #endregion
}
