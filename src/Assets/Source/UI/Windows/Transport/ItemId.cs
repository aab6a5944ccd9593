// Ids that stand for what is no item: money and experience (the ids of their pictures).
public static class ItemId
{
	public enum Special
	{
		RealMoney = ImageManager.GOLD_IMAGE,
		GameMoney = ImageManager.SILVER_IMAGE,
		Experience = ImageManager.EXP_IMAGE
	}
}
