/*
 * A named pin with an IsOut flag and a three-valued, nullable State.
 */
namespace TelreRex.Client.ViewModels
{
    public interface IPinViewModel
    {
        string Name { get; }
        
        bool? State { get; }
        
        bool IsOut { get; }
    }
}
