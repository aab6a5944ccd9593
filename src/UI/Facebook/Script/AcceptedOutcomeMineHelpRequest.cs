/// A friend's acceptance of the player's request to administer a mine, as the server lists it.
public class AcceptedOutcomeMineHelpRequest
{
	public AcceptedOutcomeMineHelpRequest(string id, int mineId, string facebookUserId, long createdTime)
	{
		Id = id;
		MineId = mineId;
		FacebookUserId = facebookUserId;
		CreatedTime = createdTime;
	}

	public string Id { get; private set; }

	public int MineId { get; private set; }

	public string FacebookUserId { get; private set; }

	public long CreatedTime { get; private set; }

	public bool SimilarTo(AcceptedOutcomeMineHelpRequest other)
	{
		return MineId == other.MineId && FacebookUserId == other.FacebookUserId;
	}
}
