/// <summary>
/// Signals that an item needs an active location; the item is the context.
/// </summary>
public class RequireActiveLocationError : GameError
{
	public RequireActiveLocationError(BaseItem item) : base(GameErrorCode.RequireActiveLocation, item)
	{
	}
}
