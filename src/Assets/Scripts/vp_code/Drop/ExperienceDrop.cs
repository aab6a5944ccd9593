public class ExperienceDrop : Drop
{
	public ExperienceDrop(int amount) : base(amount)
	{
	}

	public override int GetTextureId()
	{
		return 900005;
	}

	public override string GetLocalizationKey()
	{
		return "experience_label";
	}

	public override string GetCollectionPointId()
	{
		return "Experience";
	}

	protected override void Apply()
	{
		PlayerProfileManager.Instance.AddExperience(Amount);
	}
}
