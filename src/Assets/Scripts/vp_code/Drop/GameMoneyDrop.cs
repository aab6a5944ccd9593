public class GameMoneyDrop : Drop
{
	private GameTransactionContextType m_ContextType;
	private int m_ContextItemId;

	public GameMoneyDrop(int amount, GameTransactionContextType contextType, int contextItemId) : base(amount)
	{
		m_ContextType = contextType;
		m_ContextItemId = contextItemId;
	}

	public override int GetTextureId()
	{
		return 900004;
	}

	public override string GetLocalizationKey()
	{
		return "money_game_label";
	}

	public override string GetCollectionPointId()
	{
		return "GameMoney";
	}

	protected override void Apply()
	{
		Drameren.Tools.Deposit(new Drameren.Pay { m_GameMoney = Amount }, m_ContextType, m_ContextItemId, false);
	}
}
