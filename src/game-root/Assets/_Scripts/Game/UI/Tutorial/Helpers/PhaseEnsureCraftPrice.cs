using System.Linq;
using Drameren;

/// Makes sure the player can pay the recipe that crafts the item.
public class PhaseEnsureCraftPrice : PhaseEnsurePrice
{
    private int m_ItemId;

    public PhaseEnsureCraftPrice(int itemId)
    {
        m_ItemId = itemId;
    }

    protected override Pay? GetPrice()
    {
        RecipeItem recipe = PrefabData<ItemManager>.Instance.GetItems<RecipeItem>().FirstOrDefault(r => r.GetFirstRewardItemId() == m_ItemId);
        return recipe != null ? recipe.GetStartCraftPay() : (Pay?)null;
    }
}
