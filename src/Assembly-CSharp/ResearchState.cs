/// <summary>
/// Research states are numbered 1 to 3, so value 0 has no name.
/// </summary>
public enum ResearchState
{
  NotResearched = 1,
  Researching = 2,
  Researched = 3,
}
