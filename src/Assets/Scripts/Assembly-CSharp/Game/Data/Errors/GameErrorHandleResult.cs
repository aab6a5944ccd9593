/// Whether handling a GameError let the player recover from it (e.g. bought what was missing).
public enum GameErrorHandleResult
{
	NotRecovered,
	Recovered
}
