// The data behind a UIGridsList: how many items it lays out.
public interface IGridListData
{
	int ItemsCount();
}
