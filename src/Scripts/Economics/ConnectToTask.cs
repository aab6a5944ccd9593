/// The quest task item "connect to a social network" that ConnectToSocialManager makes in code.
public class ConnectToTask : QuestTaskItem
{
}
