/// A friend's acceptance of the player's ask request (the friend sends the asked item), as the server lists it.
public class AcceptedOutcomeAskRequest
{
    public AcceptedOutcomeAskRequest(string id, int itemId, string facebookUserId, long createdTime)
    {
        Id = id;
        ItemId = itemId;
        FacebookUserId = facebookUserId;
        CreatedTime = createdTime;
    }

    public string Id { get; private set; }

    public int ItemId { get; private set; }

    public string FacebookUserId { get; private set; }

    public long CreatedTime { get; private set; }

    public bool SimilarTo(AcceptedOutcomeAskRequest other)
    {
        return ItemId == other.ItemId && FacebookUserId == other.FacebookUserId;
    }
}
