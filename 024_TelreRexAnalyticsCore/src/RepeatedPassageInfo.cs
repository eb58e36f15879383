/*
 * Bundles repeated-passage settings with the exceeded-passage events. The event list is required
 * and non-null, while the settings are init-only and may stay unset.
 */
using JetBrains.Annotations;

namespace TelreRex.Analytics.Core
{
    public class RepeatedPassageInfo
    {
        public RepeatedPassageSettings PassageSettings { get; init; }

        public IReadOnlyList<PassageExceededEvent> PassageExceededEvents { get; }

        public RepeatedPassageInfo([NotNull] IReadOnlyList<PassageExceededEvent> carPassages)
        {
            PassageExceededEvents = carPassages ?? throw new ArgumentNullException(nameof(carPassages));
        }
    }
}
