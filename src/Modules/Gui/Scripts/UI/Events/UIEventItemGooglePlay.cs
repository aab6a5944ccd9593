/// <summary>
/// Event tile that reports its kind as google and otherwise keeps the base behaviour.
/// </summary>
public class UIEventItemGooglePlay : UIEventItem
{
    public override MyEventType Type
    {
        get
        {
            return MyEventType.google;
        }
    }
}
