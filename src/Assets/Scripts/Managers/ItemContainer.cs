using System.Collections;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// The game's items, one list per item class (Prefabs/Data/ItemContainer).
/// </summary>
public class ItemContainer : PrefabData<ItemContainer>
{
    public List<ResourceItem> m_ResourceItems = new List<ResourceItem>();
    public List<ThingItem> m_ThingItems = new List<ThingItem>();
    public List<MinishopItem> m_MinishopItems = new List<MinishopItem>();
    public List<CharacterItem> m_CharacterItems = new List<CharacterItem>();
    public List<AdministratorItem> m_AdministratorItems = new List<AdministratorItem>();
    public List<CrateItem> m_CrateItems = new List<CrateItem>();
    public List<CollectionItem> m_CollectionItems = new List<CollectionItem>();
    public List<LocationItem> m_LocationItems = new List<LocationItem>();
    public List<AreaItem> m_AreaItems = new List<AreaItem>();
    public List<CityItem> m_CityItems = new List<CityItem>();
    public List<BuildingZoneItem> m_BuildingZoneItems = new List<BuildingZoneItem>();
    public List<QuarterItem> m_QuarterItems = new List<QuarterItem>();
    public List<MineItem> m_MineItems = new List<MineItem>();
    public List<BridgeItem> m_BridgeItems = new List<BridgeItem>();
    public List<MapBuildingItem> m_MapBuildingItems = new List<MapBuildingItem>();
    public List<MapQuarterItem> m_MapQuarterItems = new List<MapQuarterItem>();
    public List<MapEventItem> m_MapEventItems = new List<MapEventItem>();
    public List<ContractItem> m_ContractItems = new List<ContractItem>();
    public List<TransportItem> m_TransportItems = new List<TransportItem>();
    public List<WagonItem> m_WagonItems = new List<WagonItem>();
    public List<EngineModificationItem> m_EngineModificationItems = new List<EngineModificationItem>();
    public List<RecipeItem> m_RecipeItems = new List<RecipeItem>();
    public List<RecipeIngredientItem> m_RecipeIngredientItems = new List<RecipeIngredientItem>();
    public List<ResearchItem> m_ResearchItems = new List<ResearchItem>();
    public List<QuestItem> m_QuestItems = new List<QuestItem>();
    public List<ExecuteContractsTaskItem> m_ExecuteContractsTaskItems = new List<ExecuteContractsTaskItem>();
    public List<BuildRouteByMineGroupTaskItem> m_BuildRouteByMineGroupTaskItems = new List<BuildRouteByMineGroupTaskItem>();
    public List<CompleteContractByCityTaskItem> m_CompleteContractByCityTaskItems = new List<CompleteContractByCityTaskItem>();
    public List<CompleteContractByMineGroupByItemTaskItem> m_CompleteContractByMineGroupByItemTaskItems = new List<CompleteContractByMineGroupByItemTaskItem>();
    public List<GetItemByContractsTaskItem> m_GetItemByContractsTaskItems = new List<GetItemByContractsTaskItem>();
    public List<GetItemTaskItem> m_GetItemTaskItems = new List<GetItemTaskItem>();
    public List<BuildMineByItemTaskItem> m_BuildMineByItemTaskItems = new List<BuildMineByItemTaskItem>();
    public List<BuildQuarterByItemTaskItem> m_BuildQuarterByItemTaskItems = new List<BuildQuarterByItemTaskItem>();
    public List<BuildQuarterByItemByCityTaskItem> m_BuildQuarterByItemByCityTaskItems = new List<BuildQuarterByItemByCityTaskItem>();
    public List<BuildRouteByIdTaskItem> m_BuildRouteByIdTaskItems = new List<BuildRouteByIdTaskItem>();

    /// <summary>Every item of every list field of this container.</summary>
    public IEnumerable<BaseItem> GetAllItems()
    {
        foreach (FieldInfo field in GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
        {
            IEnumerable list = field.GetValue(this) as IEnumerable;
            if (list == null)
            {
                continue;
            }
            foreach (object item in list)
            {
                if (item is BaseItem)
                {
                    yield return (BaseItem)item;
                }
            }
        }
    }
}
