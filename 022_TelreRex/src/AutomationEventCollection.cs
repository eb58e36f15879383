/*
 * Holds a fixed, read-only snapshot of automation events and offers the user-type ones as a
 * filtered view.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace TelreRex
{
    public class AutomationEventCollection : IReadOnlyList<TelreRexAutomationEvent>
    {
        private readonly IReadOnlyList<TelreRexAutomationEvent> _items;

        /// <summary>
        /// Filters lazily with OfType on every enumeration, so each pass walks the whole snapshot.
        /// </summary>
        public IEnumerable<UserAutomationEvent> UserEvents => this.OfType<UserAutomationEvent>();

        public AutomationEventCollection(IEnumerable<TelreRexAutomationEvent> events)
        {
            // Copies the source once, so later changes to it are not seen here.
            _items = new List<TelreRexAutomationEvent>(events);
        }

        public IEnumerator<TelreRexAutomationEvent> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public int Count => _items.Count;

        public TelreRexAutomationEvent this[int index] => _items[index];
    }
}
