// The game's label with its own mesh; to the stand-in it is a label that keeps its text.
public class UILabelPlus : UILabel
{
}
