using System.Collections.Generic;
using System.Linq;
using Drameren;
using UnityEngine;

/// <summary>
/// Крафт по рецептам: рецепт расходует ингредиенты (стартовую цену) и даёт свои предметы.
/// </summary>
public class CraftController
{
	public bool CheckCraftRecipe(RecipeItem recipe, int count, OptionalOut<GameError> error = null)
	{
		if (recipe == null || count <= 0 || recipe.GetFirstRewardItemId() == 0)
			return TransportUtility.Fail(error, GameErrorCode.InvalidItem, recipe);
		return recipe.CheckAvailability(error) && recipe.CheckUnlock(error) && Tools.CheckPayWithdraw(Pay.Multiply(recipe.GetStartCraftPay(), count), error);
	}

	public CraftResult CraftRecipe(RecipeItem recipe, int count, OptionalOut<GameError> error = null)
	{
		if (!CheckCraftRecipe(recipe, count, error))
			return null;
		Pay price = Pay.Multiply(recipe.GetStartCraftPay(), count);
		var items = recipe.m_RewardItemsFixed.Where(p => p != null && p.m_Amount > 0).Select(p => new ItemPrice(p.m_ItemId, p.m_Amount * count)).ToList();
		int moneyBefore = PlayerProfileManager.Instance.PurchasedMoneyReal;
		Tools.Withdraw(price, GameTransactionContextType.Unknown, recipe.m_itemId);
		Tools.Deposit(new Pay { m_Items = items }, GameTransactionContextType.Unknown, recipe.m_itemId, true);
		StatisticsManager.Instance.ReportCraft(recipe, price, Mathf.Abs(PlayerProfileManager.Instance.PurchasedMoneyReal - moneyBefore));
		return new CraftResult(recipe, count, price, items);
	}
}
