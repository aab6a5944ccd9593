/// A map object with a unique id.
public interface IUnique
{
    int Id { get; }
}
