/*
 * Quest lifecycle states run from Initializing (0) to Closed (4).
 */
using UnityEngine;

public enum QuestState
{
  Initializing,
  Inactive,
  Active,
  Completed,
  Closed,
}
