/// Items of a transfer contract: they go into the storage of the route's target map object.
public class MapObjectsTransferItemDrop : ItemDrop
{
	private int m_TargetItemId;

	public MapObjectsTransferItemDrop(int amount, int itemId, int targetItemId)
		: base(amount, itemId, false, GameTransactionContextType.contract, targetItemId)
	{
		m_TargetItemId = targetItemId;
	}

	protected override void Apply()
	{
		MapStorageObjectLogic target = Drameren.Tools.GetMapStorageObjectLogicById(m_TargetItemId);
		if (target != null && target.Storage != null)
		{
			target.Storage.Deposit(ItemId, Amount);
		}
		else
		{
			base.Apply();
		}
	}
}
