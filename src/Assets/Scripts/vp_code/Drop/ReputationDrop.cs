public class ReputationDrop : Drop
{
	private int m_CityItemId;

	public ReputationDrop(int amount, int cityItemId) : base(amount)
	{
		m_CityItemId = cityItemId;
	}

	public override int GetTextureId()
	{
		return 900014;
	}

	public override string GetLocalizationKey()
	{
		return "city_reputation";
	}

	public override string GetCollectionPointId()
	{
		return "Reputation";
	}

	protected override void Apply()
	{
		CityScreenLogic city = CityScreenManager.Instance.GetCity(m_CityItemId);
		if (city != null)
		{
			city.AddReputation(Amount);
		}
	}
}
