/*
 * Wraps a list of class-counting events; the constructor throws ArgumentNullException on a null
 * list, so NotifyEvents is never null.
 */
using JetBrains.Annotations;

namespace TelreRex.Analytics.Core
{
    public class ClassCountingInfo
    {
        public IReadOnlyList<ClassCountingEvent> NotifyEvents { get; }

        public ClassCountingInfo([NotNull] IReadOnlyList<ClassCountingEvent> notifyEvents)
        {
            NotifyEvents = notifyEvents ?? throw new ArgumentNullException(nameof(notifyEvents));
        }
    }
}
