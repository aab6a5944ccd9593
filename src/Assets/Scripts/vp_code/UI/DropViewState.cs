public enum DropViewState
{
	Initial,
	Emiting,
	WaitingForCollect,
	Collecting,
	WaitingForEmit
}
