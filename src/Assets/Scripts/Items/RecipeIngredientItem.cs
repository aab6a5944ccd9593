using System;

[Serializable]
public class RecipeIngredientItem : BaseItem
{
    public override BaseItem.ItemType Type { get { return ItemType.Thing; } }
    public override bool Shared { get { return true; } }
}
