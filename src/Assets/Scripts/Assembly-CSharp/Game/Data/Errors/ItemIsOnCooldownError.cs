/// <summary>
/// Reports an item on cooldown, keeping that item as the context.
/// </summary>
public class ItemIsOnCooldownError : GameError
{
	public ItemIsOnCooldownError(BaseItem context) : base(GameErrorCode.ItemIsOnCooldown, context)
	{
	}
}
