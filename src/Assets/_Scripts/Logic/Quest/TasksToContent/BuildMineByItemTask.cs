/*
 * Tracks a quest goal of having a number of working mines of a given item, or of any item later in
 * its upgrade sequence, optionally limited to one mine group, and builds an on-screen guide toward
 * it. The constructor resolves the accepted item ids once. OnActivated subscribes to build and
 * upgrade completion on every mine and runs CheckCondition immediately; each later completion
 * re-runs it until OnCompleted unsubscribes. OnShowGuide picks one mine to point at, either a
 * lower mine to upgrade or a mine of an accepted item to build, then queues highlight and
 * window-message actions and starts the queue.
 */
using System;
using System.Linq;
using System.Collections.Generic;

public class BuildMineByItemTask : QuestTask
{
    /// <summary>
    /// Accepted item ids are the target item followed by the items returned as its next upgrades,
    /// so a mine already upgraded past the target still counts. The list stays empty when the
    /// target id does not resolve to a MineItem, and then CheckCondition counts no mine.
    /// </summary>
    List<int> m_TargetMineItemIds = new List<int>();
    int m_TargetMineItemId;
    /// <summary>
    /// Zero means any group. Any other value must equal the mine's GroupId, both in CheckCondition
    /// and in the guide's mine selection.
    /// </summary>
    int m_TargetMineGroupId;

    public BuildMineByItemTask(BuildMineByItemTaskItem item)
        : base(item)
    {
        m_TargetMineItemId = item.m_TargetMineItemId;
        m_TargetMineGroupId = item.m_TargetMineGroupId;

        MineItem targetMineItem = PrefabData<ItemManager>.Instance.GetItem(item.m_TargetMineItemId) as MineItem;
        if (targetMineItem != null)
        {
            m_TargetMineItemIds.Add(item.m_TargetMineItemId);
            // Only the next upgrades are added and earlier items in the sequence are left out, so
            // a mine below the target level does not count.
            m_TargetMineItemIds.AddRange(PrefabData<ItemManager>.Instance.GetUpgradeSequenceNext(targetMineItem).Select(i => i.m_itemId));
        }
    }

    protected override void OnActivated()
    {
        foreach (MineLogic mine in MineManager.Instance.Mines)
        {
            // Both events go to the same handler, because either a fresh build or a finished
            // upgrade can bring a mine to an accepted item.
            mine.OnBuildingComplete += OnMineStartWorking;
            mine.OnUpgradingComplete += OnMineStartWorking;
        }

        // Checked once right away so that mines already meeting the goal are counted without
        // waiting for a new event.
        CheckCondition();
    }

    protected override void OnCompleted()
    {
        foreach (MineLogic mine in MineManager.Instance.Mines)
        {
            // Detaches the handlers attached in OnActivated, so later completions stop re-running
            // CheckCondition.
            mine.OnBuildingComplete -= OnMineStartWorking;
            mine.OnUpgradingComplete -= OnMineStartWorking;
        }
    }

    void OnMineStartWorking(MineLogic mine)
    {
        CheckCondition();
    }

    void CheckCondition()
    {
        // A mine counts only while it is available, built, at an accepted item and in the group.
        // The handler's mine argument is ignored, and all mines are recounted each time.
        int minesWorkingCount = MineManager.Instance.Mines.Count(
            m => m.IsAvailable &&
            m.IsBuilt &&
            m_TargetMineItemIds.Contains(m.ItemData.m_itemId) &&
            (m_TargetMineGroupId == 0 || m.GroupId == m_TargetMineGroupId));

        // Progress is all or nothing: once the count reaches TargetValue, the full TargetValue is
        // reported rather than the count. With TargetValue 3, two matching mines report nothing
        // and four report 3.
        if (minesWorkingCount >= TargetValue)
            IncreaseValue(TargetValue);
    }

    public override void OnShowGuide()
    {
        // Earlier items in the target's upgrade sequence decide the mode. If there are any, the
        // guide points at an existing lower mine to upgrade; if there are none, it points at a
        // mine of an accepted item to build.
        List<BaseItem> prevUpgrades = PrefabData<ItemManager>.Instance.GetUpgradeSequencePrevious(
            PrefabData<ItemManager>.Instance.GetItem(m_TargetMineItemId));
        List<int> previousUpgradeItemIds = new List<int>();

        for (int i = 0; i < prevUpgrades.Count; i++)
        {
            previousUpgradeItemIds.Add(prevUpgrades[i].m_itemId);
        }

        MineLogic targetMine = null;
        if (previousUpgradeItemIds.Count > 0)
        {
            // Candidates skip decaying and abandoned mines and are sorted by UpgradeLevel from
            // highest to lowest, so index 0 holds the top level.
            List<MineLogic> previousUpgradeItemMines = MineManager.Instance.Mines
                .Where(m => (m.GroupId == m_TargetMineGroupId || m_TargetMineGroupId == 0) && m.IsAvailable && m.State != MineState.Decaying && m.State != MineState.Abandoned &&
                           previousUpgradeItemIds.Contains(m.ItemData.m_itemId)).OrderByDescending(m => m.UpgradeLevel).ToList();

            if (previousUpgradeItemMines.Count == 0)
                return;

            int TopUpgradeLevel = previousUpgradeItemMines[0].UpgradeLevel;
            // Keeps only the mines at the top level; for example, with levels 3, 3 and 1, the two
            // level-3 mines remain.
            previousUpgradeItemMines = previousUpgradeItemMines.Where(x => x.UpgradeLevel == TopUpgradeLevel).ToList();
            List<MineLogic> topUpgradeItemMinesWithoutContracts = previousUpgradeItemMines.Where(x => x.GetActiveContracts().Count == 0).ToList();
            // Preference order is a top-level mine without active contracts that is already
            // upgrading, then any top-level mine without contracts, then the first top-level mine
            // even if it has contracts.
            MineLogic targetPreviousMine = topUpgradeItemMinesWithoutContracts.FirstOrDefault(x => x.State == MineState.Upgrading);
            if (targetPreviousMine != null)
            {
                targetMine = targetPreviousMine;
            }
            else if (topUpgradeItemMinesWithoutContracts.Count > 0)
            {
                targetMine = topUpgradeItemMinesWithoutContracts[0];
            }
            else
            {
                targetMine = previousUpgradeItemMines[0];
            }
        }
        else
        {
            List<MineLogic> mines = MineManager.Instance.Mines.Where(m => (m.GroupId == m_TargetMineGroupId || m_TargetMineGroupId == 0) && m.IsAvailable && m.State != MineState.Decaying  && m.State != MineState.Abandoned &&
                                                                          m_TargetMineItemIds.Contains(m.ItemData.m_itemId)).ToList();

            if (mines.Count == 0)
                return;

            // A mine still being built is preferred; otherwise the first matching mine is used.
            MineLogic targetPreviousMine = mines.FirstOrDefault(x => x.State == MineState.Building);
            if (targetPreviousMine != null)
            {
                targetMine = targetPreviousMine;
            }
            else
            {
                targetMine = mines[0];
            }
        }

        if (previousUpgradeItemIds.Count > 0)
        {
            ActionQueue actionQueue = ActionQueue.CreateActionQueue();

            // The global map button is highlighted only while a city screen is shown; otherwise
            // the queue starts at the mine.
            if (CityScreenManager.Instance.m_cityScreen != null)
            {
                ActionHighlightGuiButton highlightGuiButton = BaseAction.CreateAction<ActionHighlightGuiButton>();
                highlightGuiButton.m_Button = GUIManager.Instance.BottomHudPanel.RightPanel.m_GlobalMapButton;
                actionQueue.AddAction(highlightGuiButton);
            }

            // The mine itself is highlighted only when no window is open; with a window already
            // open, the queue goes straight to the window messages.
            if (WindowsManager.Instance.ActiveWindow == null)
            {
                ActionHighlightMines action = BaseAction.CreateAction<ActionHighlightMines>();
                action.m_Mines = new MineLogic[] {targetMine};
                actionQueue.AddAction(action);
            }

            // An upgrade already in progress gets the rapid-completion guide in UIRapidWindow.
            // Otherwise the guide points at the upgrade button in UIMineWindow and then at
            // UIMineUpgradeWindow.
            if (targetMine.State == MineState.Upgrading)
            {
                ActionSendMessageToWindow trainTroopActionInRapid = BaseAction.CreateAction<ActionSendMessageToWindow>();
                trainTroopActionInRapid.m_WindowTypeNames.Add("UIRapidWindow");
                trainTroopActionInRapid.m_Messages.Add("ShowRapidGuide");
                trainTroopActionInRapid.m_ItemIDs.Add(targetMine.ID);
                actionQueue.AddAction(trainTroopActionInRapid);
            }
            else
            {
                ActionSendMessageToWindow actionypgradeBtn = BaseAction.CreateAction<ActionSendMessageToWindow>();
                actionypgradeBtn.m_Messages.Add("ShowUpgradeGuidePointerIDs");
                actionypgradeBtn.m_WindowTypeNames.Add("UIMineWindow");
                actionypgradeBtn.m_ItemIDs.Add(targetMine.ID);
                actionQueue.AddAction(actionypgradeBtn);

                ActionSendMessageToWindow actionUpgradeMineWindow = BaseAction.CreateAction<ActionSendMessageToWindow>();
                actionUpgradeMineWindow.m_Messages.Add("ShowUpgradeGuide");
                actionUpgradeMineWindow.m_WindowTypeNames.Add("UIMineUpgradeWindow");
                actionUpgradeMineWindow.m_ItemIDs.Add(targetMine.ID);
                actionQueue.AddAction(actionUpgradeMineWindow);

                // The upgrade path ends with a dummy step bound to GlobalEvent.ShowWindow,
                // followed by ActionShowAgain with this task.
                ActionDummy afterUpgrade = BaseAction.CreateAction<ActionDummy>();
                afterUpgrade.GlobalEvent = GlobalEvent.ShowWindow;
                actionQueue.AddAction(afterUpgrade);

                ActionShowAgain actionShowAgain = BaseAction.CreateAction<ActionShowAgain>();
                actionShowAgain.m_Task = this;
                actionQueue.AddAction(actionShowAgain);
            }

            actionQueue.StartQueue();
        }
        else
        {
            ActionQueue actionQueue = ActionQueue.CreateActionQueue();

            if (CityScreenManager.Instance.m_cityScreen != null)
            {
                ActionHighlightGuiButton highlightGuiButton = BaseAction.CreateAction<ActionHighlightGuiButton>();
                highlightGuiButton.m_Button = GUIManager.Instance.BottomHudPanel.RightPanel.m_GlobalMapButton;
                actionQueue.AddAction(highlightGuiButton);
            }

            if (WindowsManager.Instance.ActiveWindow == null)
            {
                ActionHighlightMines action = BaseAction.CreateAction<ActionHighlightMines>();
                action.m_Mines = new MineLogic[] {targetMine};
                actionQueue.AddAction(action);
            }

            // The build path splits the same way: a mine under construction gets the rapid guide,
            // and any other mine gets the build guide in UIMineBuildWindow followed by
            // ActionShowAgain.
            if (targetMine.State == MineState.Building)
            {
                ActionSendMessageToWindow trainTroopActionInRapid = BaseAction.CreateAction<ActionSendMessageToWindow>();
                trainTroopActionInRapid.m_WindowTypeNames.Add("UIRapidWindow");
                trainTroopActionInRapid.m_Messages.Add("ShowRapidGuide");
                trainTroopActionInRapid.m_ItemIDs.Add(targetMine.ID);
                actionQueue.AddAction(trainTroopActionInRapid);
            }
            else
            {
                ActionSendMessageToWindow actionUpgradeMineWindow = BaseAction.CreateAction<ActionSendMessageToWindow>();
                actionUpgradeMineWindow.m_WindowTypeNames.Add("UIMineBuildWindow");
                actionUpgradeMineWindow.m_Messages.Add("ShowBuildGuide");
                actionUpgradeMineWindow.m_ItemIDs.Add(targetMine.ID);
                actionQueue.AddAction(actionUpgradeMineWindow);

                ActionShowAgain actionShowAgain = BaseAction.CreateAction<ActionShowAgain>();
                actionShowAgain.m_Task = this;
                actionQueue.AddAction(actionShowAgain);
            }

            actionQueue.StartQueue();
        }


    }
}
