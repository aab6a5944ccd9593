/// <summary>
/// Добыча ресурса игроком: сколько за интервал, куда идёт и сколько рудников его добывают.
/// </summary>
public interface IResourceProductivity
{
	int ResourceId { get; }
	int GetProductivity();
	Trend GetTrend();
	int GetBuildingAmount();
}
