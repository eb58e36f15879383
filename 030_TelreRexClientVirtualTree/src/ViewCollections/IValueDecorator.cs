/*
 * Decorator contract exposing a read-only, covariant wrapped value of type T.
 */
namespace TelreRex.Client.VirtualTree.ViewCollections
{
    public interface IValueDecorator<out T> 
        : IDecorator<T>
    {
        T Value 
        {
            get;
        }
    }
}
