/// <summary>
/// Quest task lifecycle states run from Initializing (0) to Completed (3).
/// </summary>
public enum QuestTaskState
{
  Initializing,
  Inactive,
  Active,
  Completed,
}
