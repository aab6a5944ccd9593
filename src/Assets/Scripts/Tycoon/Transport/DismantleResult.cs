using Drameren;

/// Итог разборки транспорта: что разобрано и какие детали получены
public class DismantleResult
{
	public BaseItem Item { get; private set; }
	public Pay Reward { get; private set; }

	public DismantleResult(BaseItem item, Pay reward)
	{
		Item = item;
		Reward = reward;
	}
}
