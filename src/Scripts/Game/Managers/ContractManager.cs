/*
 * Keeps the registry of live contracts, ticks them, creates and recycles air contracts, sells what
 * is left of a contract's reward, and saves and restores them. Contracts enter through
 * RegisterContract, which adds them to both a list and an id lookup and subscribes to their
 * lifecycle events. Those per-contract events are re-raised as this manager's events. A contract
 * leaves through OnContractClosed, which unregisters it, or through UnregisterContract when an air
 * contract is replaced. Restore rebuilds and registers contracts from saved dictionaries;
 * OnInstanceStart then completes contracts stranded without a transport and reassigns residential
 * quarters to route contracts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SystemProxy;
using UnityEngine;


public sealed class ContractManager : BaseManager, IStorable, ITickable
{
    /// <summary>
    /// Chooses how SellContractExcess hands over its drops: Emit passes them to DropManager at the
    /// given position, FlyAnimation collects each and plays a fly animation, and None falls to the
    /// last branch and collects them with no visual.
    /// </summary>
    public enum SellContractExcessDropMode
    {
        None,
        Emit,
        FlyAnimation
    }

    /// <summary>
    /// Each manager event passes this manager and the contract; these three are re-raised from the
    /// contract's own events subscribed in RegisterContract.
    /// </summary>
    public event Action<ContractManager, Contract> OnContractExecuted;
    public event Action<ContractManager, Contract> OnContractExecutionCompleted;
    public event Action<ContractManager, Contract> OnContractCompleted;

    /// <summary>
    /// Raised after the contract has been added to or removed from both collections and its
    /// handlers have been attached or detached.
    /// </summary>
    public event Action<ContractManager, Contract> OnContractRegister;
    public event Action<ContractManager, Contract> OnContractUnregister;
    /// <summary>
    /// ContractAccelerated comes from a contract's rapid execution completion; ContractClosed fires
    /// before the closed contract is unregistered.
    /// </summary>
    public event Action<ContractManager, Contract> ContractAccelerated;
    public event Action<ContractManager, Contract> ContractClosed;
    /// <summary>
    /// Raised at the end of SellContractExcess, only when the contract reports non-null resources
    /// for sale.
    /// </summary>
    public event Action<ContractManager, ItemPrice> OnSellContractExcess;

    /// <summary>
    /// The list keeps registration order and drives Tick and Store; the lookup maps Id to the same
    /// object for GetContract. RegisterContract and UnregisterContract keep the two in step.
    /// </summary>
    private List<Contract> m_Contracts = new List<Contract>();
    private Dictionary<int, Contract> m_ContractsLookup = new Dictionary<int, Contract>();

    /// <summary>
    /// Resolved through GameManager on every access; null when GameManager.Instance is null.
    /// </summary>
    public static ContractManager Instance
    {
        get { return GameManager.Instance != null ? GameManager.Instance.GetManager<ContractManager>() : null; }
    }

    /// <summary>
    /// Builds a new filtered list on every access, so callers can change the result without
    /// touching the registry, but each call re-scans all contracts.
    /// </summary>
    public List<Contract> AirContracts
    {
        get { return m_Contracts.Where(c => c is AirContract).ToList(); }
    }

    /// <summary>
    /// Exposes the live list itself, so callers see registrations and removals as they happen.
    /// </summary>
    public IEnumerable<Contract> Contracts
    {
        get { return m_Contracts; }
    }

    /// <summary>
    /// When true, ContractRewardUtility skips inventory room checks and hands out the full
    /// remaining assured reward.
    /// </summary>
    public bool CheckContractRewardExcessDisabled { get; set; }

    /// <summary>
    /// Iterating backwards keeps the unvisited indices valid if a contract is removed from
    /// m_Contracts while it is being ticked.
    /// </summary>
    public void Tick(float deltaTime)
    {
        for (int i = m_Contracts.Count - 1; i >= 0; i--)
        {
            m_Contracts[i].Tick(deltaTime);
        }
    }

    /// <summary>
    /// Unknown ids yield null rather than an exception; RegisterContract uses this to reject
    /// duplicate ids.
    /// </summary>
    public Contract GetContract(int id)
    {
        Contract contract;
        if (m_ContractsLookup.TryGetValue(id, out contract))
        {
            return contract;
        }
        return null;
    }

    /// <summary>
    /// Takes the first ContractItem that is an air transport of the category and whose level range
    /// holds the player's level; both ends are inclusive, so min 5 and max 10 match levels 5
    /// through 10. Null when no item fits.
    /// </summary>
    public ContractItem FindActiveAirContractItem(AirContractCategory category)
    {
        return PrefabData<ItemManager>.Instance.GetItems<ContractItem>(true).Where(c =>
            c.m_transportType == (int)TransportType.Air &&
            c.m_AirCategory == category &&
            c.m_minPlayerLevel <= PlayerProfileManager.Instance.PlayerLevel &&
            !(c.m_maxPlayerLevel < PlayerProfileManager.Instance.PlayerLevel)).FirstOrDefault();
    }

    /// <summary>
    /// Tops up the category to amount contracts, counting those already in progress. Example:
    /// amount 3, one busy, two idle built from an older item: 3 - 1 = 2 slots, and both idle
    /// contracts are unregistered and replaced by new ones from the active item. The result is
    /// re-queried from the registry, so it also holds the busy contracts and any idle ones the loop
    /// did not reach.
    /// </summary>
    public List<Contract> GetOrCreateAirContracts(int amount, int cityItemId, AirContractCategory category)
    {
        var activeItem = FindActiveAirContractItem(category);
        // No item fits the player's level: nothing is generated and existing contracts stay as
        // they are.
        if (activeItem == null)
        {
            return new List<Contract>();
        }

        List<Contract> busyContracts = AirContracts.Where(c =>
            c.State != ContractState.Idle &&
            c.State != ContractState.Closed &&
            c.ItemData.m_AirCategory == category).ToList();

        List<Contract> idleContracts = AirContracts.Where(c =>
            c.State == ContractState.Idle &&
            c.ItemData.m_AirCategory == category).ToList();

        List<Contract> generatedContracts = new List<Contract>();

        // When busy contracts already meet or exceed amount this reaches zero or below and the
        // loop does not run.
        amount -= busyContracts.Count;
        while (amount > 0)
        {
            --amount;

            if (idleContracts.Count > 0)
            {
                Contract idleContract = idleContracts[0];
                // Reference comparison against the item definition: an idle contract built from
                // any other item is swapped for one built from the current item.
                if (idleContract.ItemData != activeItem)
                {
                    // Removed without being closed, so ContractClosed is not raised for it.
                    UnregisterContract(idleContract);

                    // Passing generatedContracts makes the generator avoid start item sets already
                    // produced in this call.
                    Contract newContract = GenerateNewAirContract(activeItem, cityItemId, generatedContracts);
                    RegisterContract(newContract);

                    generatedContracts.Add(newContract);
                }
                else
                {
                    generatedContracts.Add(idleContracts[0]);
                }
                idleContracts.RemoveAt(0);
            }
            else
            {
                Contract newContract = GenerateNewAirContract(activeItem, cityItemId, generatedContracts);
                RegisterContract(newContract);

                generatedContracts.Add(newContract);
            }
        }

        return AirContracts.Where(c => c.ItemData.m_AirCategory == category).ToList();
    }

    /// <summary>
    /// Makes up to 10 attempts, each with fresh ContractData from the same item and city, to get a
    /// contract whose StartItems set differs from every one in existingContracts. If all 10
    /// collide, the last attempt is returned anyway, so the result is never null.
    /// </summary>
    private Contract GenerateNewAirContract(ContractItem contractItem, int cityItemId, List<Contract> existingContracts)
    {
        int attemps = 10;

        AirContract contract = null;
        while (attemps > 0)
        {
            --attemps;
            ContractData contractData = new ContractData(contractItem, cityItemId);
            contract = new AirContract(contractData);
            bool lists_equals = false;
            // The loop variable casts each element to AirContract, so existingContracts must
            // contain only AirContract instances.
            foreach (AirContract c in existingContracts)
            {
                lists_equals = EqualsPriceLists(contract.StartItems, c.StartItems);
                if (lists_equals)
                {
                    break;
                }
            }

            if (!lists_equals)
            {
                break;
            }
        }

        return contract;
    }

    /// <summary>
    /// Compares item ids only, ignoring amounts: [A×3, B×1] equals [B×5, A×2], while lists of
    /// different length are never equal.
    /// </summary>
    private bool EqualsPriceLists(List<ItemPrice> list1, List<ItemPrice> list2)
    {
        if (list1.Count != list2.Count)
        {
            return false;
        }

        foreach (ItemPrice item in list1)
        {

            if (list2.Any(i => i.m_ItemId == item.m_ItemId))
            {
                continue;
            }
            else
            {
                return false;
            }
        }

        return true;

    }

    /// <summary>
    /// Returns false for null or an already registered Id. On success the contract is in both
    /// collections and its five lifecycle events are routed to this manager before
    /// OnContractRegister fires.
    /// </summary>
    public bool RegisterContract(Contract contract)
    {
        if (contract == null || GetContract(contract.Id) != null)
        {
            return false;
        }

        m_Contracts.Add(contract);
        m_ContractsLookup[contract.Id] = contract;

        contract.OnClose += OnContractClosed;
        contract.OnComplete += OnContractComplete;
        contract.OnExecuted += OnContractExecute;
        contract.OnExecutionComplete += OnContractExecutionComplete;
        contract.OnRapidExecutionComplete += OnRapidExecutionComplete;

        if (OnContractRegister != null)
        {
            OnContractRegister(this, contract);
        }
        return true;
    }

    /// <summary>
    /// Contracts waiting for completion with no transport registered under their Id have nothing
    /// left to finish them, so they are completed here.
    /// </summary>
    public override void OnInstanceStart()
    {
        base.OnInstanceStart();

        // ToList snapshots the matches, so Complete() changing a contract's state cannot disturb
        // the loop.
        var contracts = m_Contracts.Where(x => x.State == ContractState.WaitingForComplete).ToList();
        for (int i = 0; i < contracts.Count; i++)
        {
            if (TransportManager.Instance.GetTransport(contracts[i].Id) == null)
            {
                contracts[i].Complete();
            }
        }

        ResolveResidentialContracts();
    }

    /// <summary>
    /// Handles route contracts with no mine and no second quarter, highest item level first. The
    /// first pass releases each from its quarters and clears its quarter ids; the second assigns
    /// each the highest-level free working residential quarter in its route's head and tail city.
    /// Releasing everything first lets higher-level contracts claim the best quarters ahead of
    /// lower ones.
    /// </summary>
    private void ResolveResidentialContracts()
    {
        var excessContracts = Contracts
            .Where(x => x.ContractData != null 
                    && x.ContractData.m_MineId <= 0 
                    && x.ContractData.m_RouteId > 0
                    && !(x.ContractData.m_SecondCityQuarterId > 0))
            .OrderByDescending(y => y.ItemData.m_itemLevel)
            .ToArray();

        var cityScreen = CityScreenManager.Instance;

        foreach (var contract in excessContracts)
        {
            if (contract.ContractData.m_CityQuarterId > 0)
            {
                var quarter = cityScreen.FindQuarter(contract.ContractData.m_CityQuarterId) as ResidentialQuarterLogic;
                if (quarter != null)
                {
                    quarter.ResetActiveContract();
                }
            }

            if (contract.ContractData.m_SecondCityQuarterId > 0)
            {
                var quarter = cityScreen.FindQuarter(contract.ContractData.m_SecondCityQuarterId) as ResidentialQuarterLogic;
                if (quarter != null)
                {
                    quarter.ResetActiveContract();
                }
            }

            // Cleared before reassignment so a contract whose route or cities are missing, or that
            // finds no free quarter, ends with no quarter.
            contract.ContractData.m_CityQuarterId = 0;
            contract.ContractData.m_SecondCityQuarterId = 0;
        }

        foreach (var contract in excessContracts)
        {
            var route = RouteManager.Instance.GetRoute(contract.ContractData.m_RouteId);
            if (route != null)
            {
                var headCity = route.HeadNode as CityLogic;
                var tailCity = route.TailNode as CityLogic;
                if (headCity != null && tailCity != null)
                {
                    // Only Working quarters with no ActiveContract qualify, and the one with the
                    // highest m_itemLevel wins.
                    var firstQuarter = headCity.CityScreenLogic.ResidentialQuarters
                        .Where(q => q.State == QuarterState.Working && q.ActiveContract == null)
                        .OrderByDescending(x => x.m_item.m_itemLevel)
                        .FirstOrDefault();

                    var secondQuarter = tailCity.CityScreenLogic.ResidentialQuarters
                        .Where(q => q.State == QuarterState.Working && q.ActiveContract == null)
                        .OrderByDescending(x => x.m_item.m_itemLevel)
                        .FirstOrDefault();


                    if (firstQuarter != null)
                    {
                        contract.ContractData.m_CityQuarterId = firstQuarter.Id;
                    }

                    if (secondQuarter != null)
                    {
                        contract.ContractData.m_SecondCityQuarterId = secondQuarter.Id;
                    }

                    // Refreshed only after both ids are written, so each quarter sees the
                    // contract's final assignment.
                    if (firstQuarter != null)
                    {
                        firstQuarter.RefreshActiveContract();
                    }

                    if (secondQuarter != null)
                    {
                        secondQuarter.RefreshActiveContract();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Turns what is left of a contract into drops and closes it: sell silver, remaining assured
    /// experience, reputation from remaining assured items and random rewards clamped to inventory
    /// room. Remaining assured items are not given as items here; they only feed the reputation
    /// amount.
    /// </summary>
    public void SellContractExcess(Contract contract, Vector3 emit_position, SellContractExcessDropMode dropMode)
    {
        if (contract != null)
        {
            List<Drop> drops = new List<Drop>();

            // All values are read before SubstractAssuredRewardPart and Close below, which change
            // the contract's remaining reward and state.
            Drameren.Pay remainingPay = contract.GetRemainingAssuredReward();

            ItemPrice resources = contract.GetResourcesForSell();

            int sell_reward = contract.GetSellRewardSilver();

            if (sell_reward > 0)
            {
                drops.Add(new GameMoneyDrop(sell_reward, GameTransactionContextType.contract, contract.ItemData.m_itemId));
            }

            int exp = remainingPay.m_Experience;
            ReputationDrop reputation = null;
            if (contract.ContractData.m_CityItemId != 0 && remainingPay.m_Items != null)
            {
                int repAmountPrice = Drameren.Tools.GetReputationAmount(contract.ContractData.m_CityItemId, remainingPay.m_Items, contract.Factors.GetResultReputationFactor());
                if (repAmountPrice != 0)
                {
                    reputation = new ReputationDrop(repAmountPrice, contract.ContractData.m_CityItemId);
                }
            }

            List<Drop> random_items = new List<Drop>();

            List<Reward> generated_reward = contract.GenerateRandomReward();
            if (generated_reward != null)
            {
                foreach (var reward in generated_reward)
                {
                    // Capped by the room left before overload: a reward of 8 with room 5 gives 5,
                    // and with no room the item is skipped.
                    int amount = Mathf.Clamp(reward.m_Amount, 0, InventoryManager.AmountUntilInventoryOverload(reward.m_ItemId));

                    if (amount > 0)
                    {
                        random_items.Add(new ItemDrop(amount, reward.m_ItemId, false, GameTransactionContextType.contract, contract.ItemData.m_itemId));
                    }
                }
            }

            contract.SubstractAssuredRewardPart(remainingPay);
            contract.Close();


            // Experience is granted only in the default location; elsewhere it is not added.
            if (exp > 0 && GameManager.LocationItemId == Location.DEFAULT_ITEM_ID)
            {
                drops.Add(new ExperienceDrop(exp));
            }

            if (reputation != null)
            {
                drops.Add(reputation);
            }
            
            if (random_items != null)
            {
                drops.AddRange(random_items);
            }

            // None lands in the last branch, collecting the drops with no visual.
            if (dropMode == SellContractExcessDropMode.Emit)
            {
                DropManager.Instance.EmitDrop(emit_position, drops);
            }
            else if (dropMode == SellContractExcessDropMode.FlyAnimation)
            {
                foreach(var drop in drops)
                {
                    drop.Collect();
                    UiUtility.ShowFlyAnimationForDrop(emit_position, drop);
                }
            }
            else
            {
                foreach (var drop in drops)
                {
                    drop.Collect();
                }
            }

            // Fires after the drops are delivered, so listeners see the contract already closed.
            if (resources != null)
            {
                if (OnSellContractExcess != null)
                {
                    OnSellContractExcess(this, resources);
                }
            }
        }
    }

    /// <summary>
    /// Mirrors RegisterContract without closing the contract. OnContractUnregister is raised even
    /// when the contract was not registered.
    /// </summary>
    private void UnregisterContract(Contract contract)
    {
        if (contract == null)
        {
            return;
        }

        m_Contracts.Remove(contract);
        if (m_ContractsLookup.ContainsKey(contract.Id))
        {
            m_ContractsLookup.Remove(contract.Id);
        }

        contract.OnClose -= OnContractClosed;
        contract.OnComplete -= OnContractComplete;
        contract.OnExecuted -= OnContractExecute;
        contract.OnExecutionComplete -= OnContractExecutionComplete;
        contract.OnRapidExecutionComplete -= OnRapidExecutionComplete;

        if (OnContractUnregister != null)
        {
            OnContractUnregister(this, contract);
        }
    }

    private void OnContractExecute(Contract contract)
    {
        if (OnContractExecuted != null)
        {
            OnContractExecuted(this, contract);
        }
    }

    /// <summary>
    /// Sound follows the kind of quarter found with the contract's Id: industrial sfx_018, trade
    /// sfx_020, otherwise sfx_006. Listeners hear of the execution before the sound plays and
    /// before a non-transport contract is completed.
    /// </summary>
    private void OnContractExecutionComplete(Contract contract)
    {
        string sound_name;

        BaseQuarterLogic quarter = CityScreenManager.Instance.FindQuarter(contract.Id);
        if (quarter != null)
        {
            if (quarter is IndustrialQuarterLogic)
                sound_name = "sfx_018";
            else if (quarter is TradeQuarterLogic)
                sound_name = "sfx_020";
            else
                sound_name = "sfx_006";
        }
        else
        {
            sound_name = "sfx_006";
        }

        if (OnContractExecutionCompleted != null)
        {
            OnContractExecutionCompleted(this, contract);
        }

        SoundManager.Instance.PlaySound(sound_name);

        // Transport contracts are not completed here; OnInstanceStart completes them only when
        // their transport is gone.
        if (!contract.IsTransportContract())
        {
            contract.Complete();
        }
    }

    /// <summary>
    /// ContractClosed fires while the contract is still registered, so listeners can still find it
    /// with GetContract.
    /// </summary>
    private void OnContractClosed(Contract contract)
    {
        if (ContractClosed != null)
        {
            ContractClosed(this, contract);
        }

        UnregisterContract(contract);
    }

    private void OnContractComplete(Contract contract)
    {
        if (OnContractCompleted != null)
        {
            OnContractCompleted(this, contract);
        }
    }

    private void OnRapidExecutionComplete(Contract contract)
    {
        if (ContractAccelerated != null)
        {
            ContractAccelerated(this, contract);
        }
    }

    #region Storing & Reading
    /// <summary>
    /// Stores each contract's own dictionary in registration order under "contracts"; null gameData
    /// is ignored.
    /// </summary>
    public void Store(Dictionary<string, object> gameData)
    {
        if (gameData == null)
        {
            return;
        }

        List<Dictionary<string, object>> contracts = new List<Dictionary<string, object>>();
        foreach (Contract contract in Contracts)
        {
            Dictionary<string, object> contractData = new Dictionary<string, object>();
            contract.Store(contractData);
            contracts.Add(contractData);
        }

        gameData["contracts"] = contracts;
    }

    /// <summary>
    /// Null gameData is treated as empty. A missing type or "Contract" builds a base Contract,
    /// "AirContract" is rebuilt only in the default location, and unknown types are skipped. Always
    /// returns true.
    /// </summary>
    public bool Restore(Dictionary<string, object> gameData)
    {
        if (gameData == null)
        {
            gameData = new Dictionary<string, object>();
        }

        List<object> contractsData = gameData.GetList("contracts");
        foreach (object contractData in contractsData)
        {
            var data = contractData as Dictionary<string, object>;
            if (data == null)
            {
                continue;
            }

            Contract contract;
            string type = data.GetString("type", string.Empty);
            if (string.IsNullOrEmpty(type) || type == "Contract")
            {
                contract = new Contract();
            }
            else if (type == "AirContract")
            {
                if (GameManager.LocationItemId == Location.DEFAULT_ITEM_ID)
                {
                    contract = new AirContract();
                }
                else
                {
                    contract = null;
                }
            }
            else
            {
                contract = null;
            }

            if (contract != null)
            {
                if (contract.Restore(data))
                {
                    // An idle AirContract is kept for reuse by GetOrCreateAirContracts, while an
                    // idle base Contract and any Closed contract are dropped. A duplicate Id is
                    // rejected by RegisterContract.
                    if ((contract.State != ContractState.Idle || contract is AirContract) && contract.State != ContractState.Closed)
                    {
                        RegisterContract(contract);
                    }
                }
            }
        }

        return true;
    }
    #endregion

}
