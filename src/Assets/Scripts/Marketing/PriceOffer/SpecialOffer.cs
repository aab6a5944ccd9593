/// <summary>
/// Three offer states: waiting to activate, active and finished.
/// </summary>
public enum OfferState
{
    WaitActivate,
    Active,
    Finished
}
