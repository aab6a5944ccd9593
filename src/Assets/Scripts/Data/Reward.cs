/// An item reward rolled from a RewardContainer.
public class Reward : ItemPrice
{
	public Reward(int itemId, int amount) : base(itemId, amount)
	{
	}
}
