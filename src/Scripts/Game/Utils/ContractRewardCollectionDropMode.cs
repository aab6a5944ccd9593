/// How a collected contract reward reaches the player: dropped on the map, flown to the HUD, or deposited silently.
public enum ContractRewardCollectionDropMode
{
	Silent,
	EmitDrop,
	EmitFlyingItems
}
