public class PushMessageQuarter : PushMessage
{
    BaseQuarterLogic my_quarter;

    public enum PushMessageQuarterType
    {
        Upgrading,
        Building
    }


    public PushMessageQuarter(BaseQuarterLogic quarter, PushMessageQuarterType pushType)
    {
        this.my_quarter = quarter;
        this.m_itemID = quarter.ID;
        this.m_message = LocMan.GetStrFormat(
            pushType == PushMessageQuarterType.Building ? "Message_Quarter_Building" : "Message_Quarter_Upgrading",
            LocMan.GetStr(quarter.m_item.m_itemNameKey)
        );
    }


    public override void OnMessageClick()
    {
        if (this.my_quarter != null)
        {
            DelayedActionController.Instance.SetDelayedAction(() =>
            {
                Guide.HighlightQuarter(this.my_quarter);
            });
        }
    }
}
