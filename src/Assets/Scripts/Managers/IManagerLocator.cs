/// Implemented by objects that are capable of locating any global manager.
public interface IManagerLocator
{
    /// Returns the manager of the specified type implementing BaseManager.
    T GetManager<T>() where T: BaseManager;
}
