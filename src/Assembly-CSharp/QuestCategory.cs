/// <summary>
/// Quest categories are numbered from 1: Regular is 1, Dialog 2 and Tutorial 3, so 0 is unnamed.
/// </summary>
public enum QuestCategory
{
  Regular = 1,
  Dialog,
  Tutorial,
}
