/*
 * Resource kinds: Unknown is 0, then four numbered types, then Money (5) and Glory (6).
 */
using UnityEngine;

public enum ResourceType
{
  Unknown,
  ResourceType1,
  ResourceType2,
  ResourceType3,
  ResourceType4,
  Money,
  Glory
}
