public interface ITestScriptEntity
{
	bool CallEvent(ComponentId componentIdentifier, UIEventId eventIdentifier, int itemId = 0);
}
