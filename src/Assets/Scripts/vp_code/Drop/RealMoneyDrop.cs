public class RealMoneyDrop : Drop
{
	private GameTransactionContextType m_ContextType;
	private int m_ContextItemId;

	public RealMoneyDrop(int amount, GameTransactionContextType contextType, int contextItemId) : base(amount)
	{
		m_ContextType = contextType;
		m_ContextItemId = contextItemId;
	}

	public override int GetTextureId()
	{
		return 900003;
	}

	public override string GetLocalizationKey()
	{
		return "money_real_label";
	}

	public override string GetCollectionPointId()
	{
		return "RealMoney";
	}

	protected override void Apply()
	{
		Drameren.Tools.Deposit(new Drameren.Pay { m_RealMoney = Amount }, m_ContextType, m_ContextItemId, false);
	}
}
