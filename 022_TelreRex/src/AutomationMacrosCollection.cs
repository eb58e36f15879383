/*
 * Wraps a read-only snapshot of macros taken once at construction; later changes to the source
 * sequence do not show through.
 */
using System.Collections;
using System.Collections.Generic;

namespace TelreRex
{
    public class AutomationMacrosCollection : IReadOnlyList<TelreRexAutomationMacros>
    {
        private readonly IReadOnlyList<TelreRexAutomationMacros> _items;

        public AutomationMacrosCollection(IEnumerable<TelreRexAutomationMacros> collection)
        {
            // The source is enumerated exactly once here, so a lazy LINQ query passed in runs its
            // selector at this point.
            _items = new List<TelreRexAutomationMacros>(collection);
        }

        public IEnumerator<TelreRexAutomationMacros> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public int Count => _items.Count;

        public TelreRexAutomationMacros this[int index] => _items[index];
    }
}
