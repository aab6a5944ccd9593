/// <summary>
/// Requires a quantity of a resource item. The message gives the resource's localized name, or its
/// id if unknown, plus the count; the handler uses ResourceItemId to guide the player to that
/// resource.
/// </summary>
public class RequireItemsError : GameError
{
	public int ResourceItemId {get; private set;}
	public int ResourcesCount {get; private set;}

	public RequireItemsError(BaseItem item, int resourceItemId, int resourcesCount) : base(GameErrorCode.RequireResources, item)
	{
		ResourceItemId = resourceItemId;
		ResourcesCount = resourcesCount;
	}

	protected override string GetCustomMessage()
	{
		var resourceItem = PrefabData<ItemManager>.Instance.GetItem(ResourceItemId);
		var resourceName = resourceItem != null ? LocMan.GetStr(resourceItem.m_itemNameKey) : ResourceItemId.ToString();
		
		return LocMan.GetStrFormat("player_req_resource", resourceName, ResourcesCount);
	}
}
