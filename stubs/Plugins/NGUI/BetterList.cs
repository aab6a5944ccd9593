// Stand-in for NGUI (not rebuilt): NGUI's growable list, on the framework's list.
public class BetterList<T> : System.Collections.Generic.List<T>
{
}
