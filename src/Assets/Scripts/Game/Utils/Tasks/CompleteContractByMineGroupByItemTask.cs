/*
 * Tracks completion of one contract item on the mines of one or more mine groups, and guides the
 * player to a mine that offers it. Progress rises when a contract of that item unregisters and its
 * Id matches a route of any of those mines. The guide prefers a built mine and otherwise a
 * reachable one. It then highlights either a running transport or the mine itself, and finally the
 * contract in a window.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CompleteContractByMineGroupByItemTask : StorableQuestTask
{
    private int m_ContractItemId;
    /// <summary>
    /// Ids of m_Mines in the same order, filled once in the constructor and sent to the mine
    /// window.
    /// </summary>
    private List<int> m_MinesId = new List<int>();
    private List<MineLogic> m_Mines = new List<MineLogic>();

    public CompleteContractByMineGroupByItemTask(CompleteContractByMineGroupByItemTaskItem item)
        : base(item)
    {
        this.m_ContractItemId = item.m_TargetContractItemId;
        // Group ids that do not resolve are skipped. A mine in two groups is added twice, because
        // no Distinct is applied.
        foreach (int num in item.m_TargetMineGroupId)
        {
            MineGroupLogic mineGroup = MineManager.Instance.GetMineGroup(num);
            if (mineGroup != null)
            {
                this.m_Mines.AddRange(mineGroup.Mines);
            }
        }
        for (int i = 0; i < this.m_Mines.Count; i++)
        {
            this.m_MinesId.Add(this.m_Mines[i].Id);
        }
    }

    protected override void OnActivated()
    {
        ContractManager.Instance.OnContractUnregister += new System.Action<ContractManager, Contract>(this.OnContractUnregistered);
    }

    protected override void OnCompleted()
    {
        ContractManager.Instance.OnContractUnregister -= new System.Action<ContractManager, Contract>(this.OnContractUnregistered);
    }

    public override void OnShowGuide()
    {
        ActionQueue queue = ActionQueue.CreateActionQueue();
        // When a city screen is open, the global map button comes first so the player can leave
        // the city.
        if (CityScreenManager.Instance.m_cityScreen != null)
        {
            ActionHighlightGuiButton action = BaseAction.CreateAction<ActionHighlightGuiButton>();
            action.m_Button = GUIManager.Instance.BottomHudPanel.RightPanel.m_GlobalMapButton;
            queue.AddAction(action);
        }
        // A built mine offering the item is preferred. Otherwise the guide takes an available mine
        // that is not decaying. With neither, the guide is cancelled.
        MineLogic mineLogic = this.m_Mines.FirstOrDefault(m => m.IsBuilt && m.GetAvailableContractsData().Any(c => c.m_itemId == this.m_ContractItemId));
        if (mineLogic == null)
        {
            mineLogic = this.m_Mines.FirstOrDefault(m => m.IsAvailable && m.State != MineState.Decaying && m.GetAvailableContractsData().Any(c => c.m_itemId == this.m_ContractItemId));
        }
        if (mineLogic == null)
        {
            queue.CancelQueue();
            return;
        }
        List<Contract> activeContracts = mineLogic.GetActiveContracts();
        Contract contract = null;
        if (activeContracts != null && activeContracts.Count > 0)
        {
            // An executing contract of the target item is preferred. Otherwise any executing
            // contract on the mine is used.
            contract = activeContracts.FirstOrDefault(c => c.ItemData.m_itemId == this.m_ContractItemId && c.State == ContractState.Executing);
            if (contract == null)
            {
                contract = activeContracts.FirstOrDefault(c => c.State == ContractState.Executing);
            }
        }
        if (WindowsManager.Instance.ActiveWindow == null)
        {
            // The transport is highlighted only when there is a running contract and no working
            // route is left without an active contract. Example: 2 working routes and 2 active
            // contracts point at the transport, while 3 routes and 2 contracts point at the mine.
            if ((mineLogic.Routes.Count((RouteLogic x) => x.State == RouteState.Working) <= activeContracts.Count) && (contract != null))
            {
                ActionHighlightTransport action2 = BaseAction.CreateAction<ActionHighlightTransport>();
                // The transport is looked up by the contract's Id.
                action2.m_Transport = TransportManager.Instance.GetTransport(contract.Id);
                queue.AddAction(action2);
            }
            else
            {
                ActionHighlightMines mines = BaseAction.CreateAction<ActionHighlightMines>();
                mines.m_Mines = new MineLogic[] { mineLogic };
                queue.AddAction(mines);
            }
        }
        // With nothing running, the contract is highlighted in the mine window for all tracked
        // mines, and the task shows its guide again afterwards.
        if (contract == null)
        {
            ActionHighlightContractInWindow window2 = BaseAction.CreateAction<ActionHighlightContractInWindow>();
            window2.m_WindowTypeName = "UIMineWindow";
            window2.m_HighlightContractInWindowData.m_ContractItemIds.Add(this.m_ContractItemId);
            window2.m_HighlightContractInWindowData.m_MineIds = m_MinesId;

            queue.AddAction(window2);
            ActionShowAgain action3 = BaseAction.CreateAction<ActionShowAgain>();
            action3.m_Task = this;
            queue.AddAction(action3);
        }
        else
        {
            ActionSendMessageToWindow window = BaseAction.CreateAction<ActionSendMessageToWindow>();
            window.m_WindowTypeNames = ActionSendMessageToWindow.WindowsListRapid;
            window.m_Messages.Add("ShowRapidGuide");
            // The rapid guide gets the running contract's item id, which may differ from the
            // target item.
            window.m_ItemIDs.Add(contract.ItemData.m_itemId);
            queue.AddAction(window);
        }
        queue.StartQueue();
    }

    private void OnContractUnregistered(ContractManager manager, Contract contract)
    {
        // Counts once per unregistered contract of the target item whose Id equals the Id of a
        // route on any tracked mine.
        if (this.m_ContractItemId == contract.ItemData.m_itemId)
        {
            foreach (MineLogic logic in this.m_Mines)
            {
                foreach (RouteLogic logic2 in logic.Routes)
                {
                    if (logic2.Id == contract.Id)
                    {
                        base.IncreaseValue();
                        return;
                    }
                }
            }
        }
    }
}
