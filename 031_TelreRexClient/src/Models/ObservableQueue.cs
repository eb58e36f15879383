/*
 * A first-in, first-out queue over an observable collection: items enter at index 0 and leave from
 * the end, so bound views list the newest item first.
 */
using System.Collections.ObjectModel;

namespace TelreRex.Client.Models
{
    public class ObservableQueue<T> : ObservableCollection<T>
    {
        public void Enqueue(T item)
        {
            Insert(index: 0, item);
        }

        public T? Dequeue()
        {
            if (Count > 0)
            {
                T result = this[Count - 1];
                RemoveAt(Count - 1);
                return result;
            }
            return default(T);
        }

        public T? LastEntry()
        {
            if (Count == 0)
            {
                // Dequeue returns default on an empty queue, but reading the newest entry of an
                // empty queue throws.
                throw new System.InvalidOperationException();
            }

            return this[0];
        }
    }
}
