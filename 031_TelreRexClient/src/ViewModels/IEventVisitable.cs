/*
 * Visitor-pattern hook: the object hands itself to an IEventVisitor through Accept.
 */
namespace TelreRex.Client.ViewModels
{
    public interface IEventVisitable
    {
        void Accept(IEventVisitor visitor);
    }
}
