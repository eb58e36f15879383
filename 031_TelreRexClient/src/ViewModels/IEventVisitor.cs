/*
 * Visitor plumbing for events. EventVisitor wraps any object and forwards Visit<TEvent> to it only
 * when that object implements IEventVisitor<TEvent> for the type argument; otherwise the call does
 * nothing. Because TEvent is contravariant, a visitor of a base reference type also matches its
 * derived events.
 */
namespace TelreRex.Client.ViewModels
{
    public interface IEventVisitor
    {
        void Visit<TEvent>(TEvent element) where TEvent : IEventVisitable;
    }

    public interface IEventVisitor<in TEvent> where TEvent : IEventVisitable
    {
        IEventVisitor AsVisitor();

        void Visit(TEvent ev);
    }

    public sealed class EventVisitor : IEventVisitor
    {
        private readonly object _specificVisitor;

        public EventVisitor(object specificVisitor)
        {
            _specificVisitor = specificVisitor;
        }

        public void Visit<TEvent>(TEvent element) where TEvent : IEventVisitable
        {
            if (_specificVisitor is IEventVisitor<TEvent> visitor)
            {
                visitor.Visit(element);
            }
        }
    }
}
