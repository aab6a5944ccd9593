/// Shows one mine group's active mine on the map and goes on at the player's click.
public class PhaseFocusMapMine : PhaseFocusMapMines
{
    public PhaseFocusMapMine(int mineGroupId) : base(mineGroupId)
    {
    }
}
