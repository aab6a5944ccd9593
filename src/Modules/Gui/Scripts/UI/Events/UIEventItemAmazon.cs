/// <summary>
/// Event tile that reports its kind as amazon and otherwise keeps the base behaviour.
/// </summary>
public class UIEventItemAmazon : UIEventItem
{
    public override MyEventType Type
    {
        get
        {
            return MyEventType.amazon;
        }
    }
	
}
