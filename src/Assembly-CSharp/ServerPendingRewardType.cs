/// <summary>
/// Pending reward source codes run from 1 to 5, then skip 6, so ReputationLeaderboard is 7.
/// </summary>
public enum ServerPendingRewardType
{
  Common = 1,
  DailyBonus = 2,
  InAppPurchase = 3,
  SupportTeam = 4,
  Mat = 5,
  ReputationLeaderboard = 7,
}
