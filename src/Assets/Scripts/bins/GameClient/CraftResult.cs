using System.Collections.Generic;
using Drameren;

/// Итог крафта: рецепт, сколько раз, что потрачено и что получено
public class CraftResult
{
	public RecipeItem Recipe { get; private set; }
	public int Count { get; private set; }
	public Pay Price { get; private set; }
	public List<ItemPrice> Items { get; private set; }

	public CraftResult(RecipeItem recipe, int count, Pay price, List<ItemPrice> items)
	{
		Recipe = recipe;
		Count = count;
		Price = price;
		Items = items;
	}

	public override string ToString()
	{
		return string.Format("[CraftResult: Recipe={0} Count={1} Items={2}]", Recipe.m_itemId, Count, string.Join(", ", Items));
	}
}
