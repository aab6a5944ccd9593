public enum LocationType
{
    Main = 0,
    Event,
    Multi
}
