namespace TelreRex.Client.ViewModels
{
    public interface IEventVisitor
    {
        void Visit<TEvent>(TEvent ev) where TEvent : IEventVisitable;
    }

    public interface IEventVisitor<in TEvent> where TEvent : IEventVisitable
    {
        /// <summary>
        /// Exposes a typed visitor through the generic non-typed interface.
        /// </summary>
        IEventVisitor AsVisitor();

        void Visit(TEvent ev);
    }
}
