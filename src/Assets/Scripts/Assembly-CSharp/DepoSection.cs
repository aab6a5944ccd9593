/// Вкладки депо
public enum DepoSection
{
	Train,
	Water,
	Air,
	Wagon,
	Administrator,
	RecipeIngredients,
}
