// The start: does Unity's part for the game (filled by the start issue).
public static class Program
{
	public static int Main(string[] args)
	{
		return 0;
	}
}
