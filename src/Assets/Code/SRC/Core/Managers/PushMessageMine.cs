/// <summary>
/// Push notification for a mine being built or upgraded. The constructor stores the mine, takes its
/// id and formats the building or upgrading text with the mine's localized name. A click queues a
/// delayed Guide.BuildMines call for that mine.
/// </summary>
public class PushMessageMine : PushMessage
{
    MineLogic my_mine;

    public enum PushMessageMineType
    {
        Upgrading,
        Building
    }


    public PushMessageMine(MineLogic mine, PushMessageMineType pushType)
    {
        this.my_mine = mine;
        this.m_itemID = mine.Id;

        if (pushType == PushMessageMineType.Building)
        {
            this.m_message = LocMan.GetStrFormat(
                "Message_Mine_Building",
                LocMan.GetStr(this.my_mine.ItemData.m_itemNameKey)
            );
        }
        else if (pushType == PushMessageMineType.Upgrading)
        {
            this.m_message = LocMan.GetStrFormat(
                "Message_Mine_Upgrading",
                LocMan.GetStr(this.my_mine.ItemData.m_itemNameKey)
            );
        }
    }


    public override void OnMessageClick()
    {
        if (this.my_mine != null)
        {
            DelayedActionController.Instance.SetDelayedAction(() =>
            {
                Guide.BuildMines(new System.Collections.Generic.List<MineLogic>{this.my_mine});
            });
        }
    }
}
