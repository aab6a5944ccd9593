/// <summary>
/// Settable wrapper around one value of type T, holding default until assigned.
/// </summary>
public class OptionalOut<T>
{
    public OptionalOut() {}
        
    public T Value { get; set; }
}
