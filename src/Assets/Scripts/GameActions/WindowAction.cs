/// <summary>
/// Action type that the queue never advances to on a CreatingWindow event; it waits for a later
/// event instead.
/// </summary>
public class WindowAction : BaseAction
{
	public override bool CheckSkipEventCondition(GlobalEvent globalEvent, object context)
	{
		return globalEvent == global::GlobalEvent.CreatingWindow;
	}
}
