/// Game-wide events that GlobalEventManager passes on to its listeners.
public enum GlobalEvent
{
    ShowWindow,
    CreatingWindow,
    ShowGlobalMap,
    ShowCityScreen,
    ActivateSelectionRoute
}
