/*
 * Tracks a quest goal of having quarters of given items, or of their later upgrades, working in
 * one city, and builds a guide toward it. The constructor derives the accepted ids, earlier ids
 * and target level from the configured item ids, and looks up the city by id. OnActivated
 * subscribes to that city's quarter state changes and checks at once; each change re-runs
 * CheckCondition, and OnCompleted unsubscribes. OnShowGuide first queues steps to reach the city
 * when needed. It then steers toward building a level-1 quarter, upgrading a lower quarter, or
 * building or speeding up a target quarter, and starts the queue.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class BuildQuarterByItemByCityTask : QuestTask
{
    /// <summary>
    /// Holds the ids as configured, without upgrades; the level-1 guide and the build-window
    /// highlight use these.
    /// </summary>
    List<int> m_QuartersItemId;
    /// <summary>
    /// Set from each resolvable item in turn, so the last resolvable id decides it: ids at level 2
    /// and then level 3 give 3. It stays 0 when no id resolves.
    /// </summary>
    int m_TargetQuarterLevel;

    /// <summary>
    /// Null when no city's CityLogic.Id matches the configured city id; OnActivated then logs a
    /// warning and does not subscribe.
    /// </summary>
    CityScreenLogic m_CityScreenLogic;
    /// <summary>
    /// Holds the configured ids followed by the next upgrades of each, so quarters that have been
    /// upgraded still count.
    /// </summary>
    List<int> m_TargetQuarterItemsId;
    /// <summary>
    /// Holds the earlier upgrade ids of each configured item; the higher-level guide looks here for
    /// a lower quarter to upgrade.
    /// </summary>
    List<int> m_PreviousItemsId;

    public BuildQuarterByItemByCityTask(BuildQuarterByItemByCityTaskItem item)
        : base(item)
    {
        m_QuartersItemId = new List<int>(item.m_TargetQuartersItemId);
        m_TargetQuarterItemsId = new List<int>();
        m_PreviousItemsId = new List<int>();
        foreach (int quarteritemId in m_QuartersItemId)
        {
            m_TargetQuarterItemsId.Add(quarteritemId);
            
            QuarterItem quarterItem = PrefabData<ItemManager>.Instance.GetItem(quarteritemId) as QuarterItem;
            if (quarterItem != null)
            {
                m_TargetQuarterLevel = quarterItem.m_itemLevel;
                
                foreach (BaseItem item1 in PrefabData<ItemManager>.Instance.GetUpgradeSequenceNext(quarterItem))
                {
                    m_TargetQuarterItemsId.Add(item1.m_itemId);
                }

                foreach (BaseItem item1 in PrefabData<ItemManager>.Instance.GetUpgradeSequencePrevious(quarterItem))
                {
                    m_PreviousItemsId.Add(item1.m_itemId);
                }
            } else
            {
                // An unresolvable id is still kept in both id lists, but it adds no upgrades and
                // leaves the target level unchanged.
                Debug.LogWarning("Cannot find quarterItem with id = " + quarteritemId);
            }
        }
        
        // Resolved once at construction; the guide and every check work on this one city.
        m_CityScreenLogic = CityScreenManager.Instance.m_cities.FirstOrDefault(c => c.CityLogic.Id == item.m_TargetCityId);
    }

    protected override void OnActivated()
    {
        // Without the city, neither the subscription nor the initial check runs.
        if (m_CityScreenLogic == null)
        {
            Debug.LogWarning("Cannot find cityScreenLogic");
            return;
        }

        m_CityScreenLogic.OnCityQuarterStateChanged += OnQuarterStateChanged;
        // The initial check counts quarters that were already working before any state change.
        CheckCondition();
    }

    protected override void OnCompleted()
    {
        m_CityScreenLogic.OnCityQuarterStateChanged -= OnQuarterStateChanged;
    }


    void OnQuarterStateChanged(CityScreenLogic cityScreenLogic, BaseQuarterLogic quarter, QuarterState prevState, QuarterState nextState)
    {
        // Every state change of any quarter in the city triggers a full recount; the arguments are
        // ignored.
        CheckCondition();
    }

    void CheckCondition()
    {
        BaseQuarterLogic[] quartersByItemId = m_CityScreenLogic.GetQuartersByItemId(m_TargetQuarterItemsId);
        // A null quarter array skips the update entirely and leaves Value as it was.
        if (quartersByItemId == null)
            return;

        // A quarter counts when its item level is at least the target level and it is working,
        // upgrading or waiting for a click, so a quarter in the middle of an upgrade still counts.
        int quartersWorkingCount = quartersByItemId.Count(q => q.m_item.m_itemLevel >= m_TargetQuarterLevel
                                                            && (q.State == QuarterState.Working || q.State == QuarterState.Upgrading || q.State == QuarterState.NeedClick));

        // Passes the difference between the count and the current Value, so progress follows the
        // count in both directions: Value 1 with 3 counted passes 2, and with 0 counted passes -1.
        IncreaseValue(quartersWorkingCount - Value);
    }

	/// <summary>
    /// Запускает последователбность экшенов, подсвечивая необходимые объекты одни за другими, чтобы помочь игроку выполнить квест
    /// </summary>
    public override void OnShowGuide()
    {
        CityLogic city = m_CityScreenLogic.CityLogic;
        if (city != null)
        {
            // The city's CityMapSprite is needed for the map highlight. Without it, or without a
            // CityLogic, no guide is queued.
            CityMapSprite cityMapSprite = city.GetComponent<CityMapSprite>();
            if (cityMapSprite != null)
            {
                ActionQueue queue = ActionQueue.CreateActionQueue();

                if (CityScreenManager.Instance.m_cityScreen != null)
                {
                    // Navigation steps are added only when the player is away from the target
                    // city. On another city's screen, the map button and then the city are
                    // highlighted; on no city screen, only the city is highlighted; on the target
                    // city's screen, nothing is added.
                    if (CityScreenManager.Instance.m_cityScreen.m_cityLogic.CityItemId != m_CityScreenLogic.CityItemId)
                    {
                        ActionHighlightGuiButton actionHighlightMapButton = BaseAction.CreateAction<ActionHighlightGuiButton>();
                        actionHighlightMapButton.m_Button = GUIManager.Instance.BottomHudPanel.RightPanel.m_GlobalMapButton;
                        queue.AddAction(actionHighlightMapButton);

                        ActionHighlightCity actionHighlightCity = BaseAction.CreateAction<ActionHighlightCity>();
                        actionHighlightCity.m_cityView = cityMapSprite;
                        queue.AddAction(actionHighlightCity);
                    }
                } else
                {
                    ActionHighlightCity actionHighlightCity = BaseAction.CreateAction<ActionHighlightCity>();
                    actionHighlightCity.m_cityView = cityMapSprite;
                    queue.AddAction(actionHighlightCity);
                }

                // Level 1 means a fresh build, so the code looks for a level-1 quarter of a
                // configured id that is already under construction.
                if (m_TargetQuarterLevel == 1)
                {
                    BaseQuarterLogic[] quartersByItemId = m_CityScreenLogic.GetQuartersByItemId(m_QuartersItemId);
                    BaseQuarterLogic quarter = quartersByItemId.FirstOrDefault(x => x.m_item.m_itemLevel == 1 && x.State == QuarterState.Building);
                    if (quarter == null)
                    {
                        if (WindowsManager.Instance.ActiveWindow == null)
                        {
                            // The zone highlight is queued only when no window is open. It lists
                            // the zones matching the quarters; if there are none, it falls back to
                            // the single level-gated zone with the lowest PlayerLevel. If no such
                            // zone exists either, it is queued with the empty list.
                            ActionHighlightBuildingZones actionHighlightBldZones = BaseAction.CreateAction<ActionHighlightBuildingZones>();
                            actionHighlightBldZones.m_cityId = city.CityProfile.m_ItemId;
                            actionHighlightBldZones.m_buildingZoneIds = m_CityScreenLogic.GetBuildingZonesByQuarter(m_QuartersItemId).Select(bz => bz.m_item.m_itemId).ToArray();
                            if (actionHighlightBldZones.m_buildingZoneIds.Count() == 0)
                            {
                                BuildingZoneLogic lowestLevelBldZone = m_CityScreenLogic.GetBuildingZonesLevelRequieredByQuarter(m_QuartersItemId).OrderBy(x => x.m_item.PlayerLevel).FirstOrDefault();
                                if (lowestLevelBldZone != null)
                                {
                                    actionHighlightBldZones.m_buildingZoneIds = new[] { lowestLevelBldZone.m_item.m_itemId };
                                }
                            }
                            queue.AddAction(actionHighlightBldZones);
                        }

                        // Next, the quarter is highlighted inside the build window, followed by
                        // ActionShowAgain with this task.
                        ActionHighlightQuarterInBuildQuarterWindow actionHighlightQuarter = BaseAction.CreateAction<ActionHighlightQuarterInBuildQuarterWindow>();
                        actionHighlightQuarter.m_QuartersItemId = m_QuartersItemId;
                        queue.AddAction(actionHighlightQuarter);

                        ActionShowAgain actionShowAgain = BaseAction.CreateAction<ActionShowAgain>();
                        actionShowAgain.m_Task = this;
                        queue.AddAction(actionShowAgain);
                    } else
                    {
                        if (WindowsManager.Instance.ActiveWindow == null)
                        {
                            ActionHighlightQuarter actionHighlightQuarter = BaseAction.CreateAction<ActionHighlightQuarter>();
                            actionHighlightQuarter.m_cityId = city.CityProfile.m_ItemId;
                            actionHighlightQuarter.m_quarterId = quarter.m_id;
                            queue.AddAction(actionHighlightQuarter);
                        }

                        // A level-1 quarter that is already building gets the rapid-completion
                        // guide instead.
                        ActionSendMessageToWindow actionRapidBuild = BaseAction.CreateAction<ActionSendMessageToWindow>();
                        actionRapidBuild.m_WindowTypeNames.Add("UIRapidWindow");
                        actionRapidBuild.m_Messages.Add("ShowRapidGuide");
                        actionRapidBuild.m_ItemIDs.Add(quarter.ID);
                        queue.AddAction(actionRapidBuild);
                    }
                } else
                { // TargetQuarterLevel > 1
                    // For higher levels, a quarter of an earlier item that is below the target
                    // level and not waiting to be built is treated as one to upgrade. It takes
                    // priority over building a new quarter.
                    BaseQuarterLogic wrongQuarter = m_CityScreenLogic.GetQuartersByItemId(m_PreviousItemsId).FirstOrDefault(q => q.m_item.m_itemLevel < m_TargetQuarterLevel && q.State != QuarterState.WaitForBuilding);
                    if (wrongQuarter != null)
                    {
                        if (WindowsManager.Instance.ActiveWindow == null)
                        {
                            ActionHighlightQuarter actionHighlightQuarter = BaseAction.CreateAction<ActionHighlightQuarter>();
                            actionHighlightQuarter.m_quarterId = wrongQuarter.m_id;
                            actionHighlightQuarter.m_cityId = m_CityScreenLogic.m_item.m_itemId;
                            queue.AddAction(actionHighlightQuarter);
                        }

                        // An upgrade that is already running gets the rapid guide. Otherwise the
                        // guide points at the upgrade button in the windows of
                        // ActionSendMessageToWindow.WindowsListUpgrade, then at
                        // UIQuarterUpgradeWindow, then adds a dummy step tied to
                        // GlobalEvent.ShowWindow, then ActionShowAgain.
                        if (wrongQuarter.State == QuarterState.Upgrading)
                        {
                            ActionSendMessageToWindow actionRapidBuild = BaseAction.CreateAction<ActionSendMessageToWindow>();
                            actionRapidBuild.m_WindowTypeNames.Add("UIRapidWindow");
                            actionRapidBuild.m_Messages.Add("ShowRapidGuide");
                            actionRapidBuild.m_ItemIDs.Add(wrongQuarter.ID);
                            queue.AddAction(actionRapidBuild);
                        } else
                        {
                            ActionSendMessageToWindow actionPointerToUpgradeBtn = BaseAction.CreateAction<ActionSendMessageToWindow>();
                            actionPointerToUpgradeBtn.m_Messages.Add("ShowUpgradeGuidePointerIDs");
                            actionPointerToUpgradeBtn.m_WindowTypeNames = ActionSendMessageToWindow.WindowsListUpgrade;
                            actionPointerToUpgradeBtn.m_ItemIDs.Add(wrongQuarter.ID);
                            queue.AddAction(actionPointerToUpgradeBtn);

                            ActionSendMessageToWindow actionShowUpgradeWnd = BaseAction.CreateAction<ActionSendMessageToWindow>();
                            actionShowUpgradeWnd.m_Messages.Add("ShowUpgradeGuide");
                            actionShowUpgradeWnd.m_WindowTypeNames.Add("UIQuarterUpgradeWindow");
                            actionShowUpgradeWnd.m_ItemIDs.Add(wrongQuarter.ID);
                            queue.AddAction(actionShowUpgradeWnd);

                            ActionDummy actionDummy = BaseAction.CreateAction<ActionDummy>();
                            actionDummy.GlobalEvent = GlobalEvent.ShowWindow;
                            queue.AddAction(actionDummy);

                            ActionShowAgain actionShowAgain = BaseAction.CreateAction<ActionShowAgain>();
                            actionShowAgain.m_Task = this;
                            queue.AddAction(actionShowAgain);
                        }
                    } else
                    {
                        // With no lower quarter to upgrade, a configured quarter that is building
                        // or upgrading gets the rapid guide; if there is none, a new build is
                        // guided.
                        BaseQuarterLogic targetQuarter = m_CityScreenLogic.GetQuartersByItemId(m_QuartersItemId).FirstOrDefault(x => x.State == QuarterState.Building || x.State == QuarterState.Upgrading);
                        if (targetQuarter == null)
                        {
                            // A new build here may use either the configured ids or the earlier
                            // ids, so both lists are merged for the zone search and the
                            // build-window highlight.
                            List<int> quartersItemIdList = new List<int>();
                            quartersItemIdList.AddRange(m_QuartersItemId);
                            quartersItemIdList.AddRange(m_PreviousItemsId);

                            if (WindowsManager.Instance.ActiveWindow == null)
                            {
                                ActionHighlightBuildingZones actionHighlightBldZones = BaseAction.CreateAction<ActionHighlightBuildingZones>();
                                actionHighlightBldZones.m_cityId = city.CityProfile.m_ItemId;
                                // Logs the counts of matching zones and of level-gated zones
                                // before the same search is run for the highlight.
                                Debug.LogWarning(m_CityScreenLogic.GetBuildingZonesByQuarter(quartersItemIdList).Count() + " " + m_CityScreenLogic.GetBuildingZonesLevelRequieredByQuarter(quartersItemIdList).Count());
                                actionHighlightBldZones.m_buildingZoneIds = m_CityScreenLogic.GetBuildingZonesByQuarter(quartersItemIdList).Select(bz => bz.m_item.m_itemId).ToArray();
                                if (actionHighlightBldZones.m_buildingZoneIds.Count() == 0)
                                {
                                    // This is the same fallback as in the level-1 path: the
                                    // level-gated zone with the lowest PlayerLevel.
                                    BuildingZoneLogic lowestLevelBldZone = m_CityScreenLogic.GetBuildingZonesLevelRequieredByQuarter(quartersItemIdList).OrderBy(x => x.m_item.PlayerLevel).FirstOrDefault();
                                    if (lowestLevelBldZone != null)
                                    {
                                        actionHighlightBldZones.m_buildingZoneIds = new[] { lowestLevelBldZone.m_item.m_itemId };
                                    }
                                }
                                queue.AddAction(actionHighlightBldZones);
                            }

                            ActionHighlightQuarterInBuildQuarterWindow actionHighlightQuarter = BaseAction.CreateAction<ActionHighlightQuarterInBuildQuarterWindow>();
                            actionHighlightQuarter.m_QuartersItemId = quartersItemIdList;
                            queue.AddAction(actionHighlightQuarter);

                            ActionShowAgain actionShowAgain = BaseAction.CreateAction<ActionShowAgain>();
                            actionShowAgain.m_Task = this;
                            queue.AddAction(actionShowAgain);
                        } else
                        {
                            if (WindowsManager.Instance.ActiveWindow == null)
                            {
                                ActionHighlightQuarter actionHighlightQuarter = BaseAction.CreateAction<ActionHighlightQuarter>();
                                actionHighlightQuarter.m_cityId = city.CityProfile.m_ItemId;
                                actionHighlightQuarter.m_quarterId = targetQuarter.m_id;
                                queue.AddAction(actionHighlightQuarter);
                            }

                            ActionSendMessageToWindow actionRapidBuild = BaseAction.CreateAction<ActionSendMessageToWindow>();
                            actionRapidBuild.m_WindowTypeNames.Add("UIRapidWindow");
                            actionRapidBuild.m_Messages.Add("ShowRapidGuide");
                            actionRapidBuild.m_ItemIDs.Add(targetQuarter.ID);
                            queue.AddAction(actionRapidBuild);
                        }
                    }
                }

                queue.StartQueue();
            }
        }
    }
}
