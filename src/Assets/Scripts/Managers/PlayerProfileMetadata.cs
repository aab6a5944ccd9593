/// A short summary of a profile (local or on the server) for choosing which to keep.
public class PlayerProfileMetadata
{
    public string UserId { get; set; }

    public int Experience { get; set; }

    public int Silver { get; set; }

    public int Gold { get; set; }

    public long LastChangeTimestamp { get; set; }
}
