// Namespace of the craft window's item types in the game's other versions; UIReputationRewardWindow still names it.
namespace CraftItems
{
}
