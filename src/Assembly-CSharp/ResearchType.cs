/*
 * Research types are numbered 1 to 4, with a Gold variant after both Regular and Special.
 */
using UnityEngine;

public enum ResearchType
{
  Regular = 1,
  RegularGold = 2,
  Special = 3,
  SpecialGold = 4,
}
