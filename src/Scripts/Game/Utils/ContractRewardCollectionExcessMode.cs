/// What to do with the part of a contract reward that does not fit the inventory.
public enum ContractRewardCollectionExcessMode
{
	DontIgnoreExcess,
	KeepExcess,
	SellExcess,
	DiscardExcess
}
