namespace TelreRex.Client.VirtualTree.ViewCollections;

/// <summary>
/// A wrapper around one value of a view. Covariant, so a wrapper of any reference type is an
/// IDecorator&lt;object&gt;.
/// </summary>
public interface IDecorator<out T>
{
    T Value { get; }

    bool HasValue { get; }

    Type? ValueType { get; }
}
