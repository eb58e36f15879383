/*
 * Search request that adds car filters to the inherited number-event criteria: country, owner,
 * model, groups, colors and recognition states. Every filter is a settable property.
 */
using System.Collections.Generic;

namespace TelreRex.Client.SDK
{
    public class FindAutoEventRequest : FindNumberEventsRequest
    {
        public string Country { get; set; }
        public string OwnerId { get; set; }
        public string ModelId { get; set; }
        public IReadOnlyList<string> Groups { get; set; }
        public IReadOnlyList<string> Colors { get; set; }
        public IReadOnlyList<RecognitionState> States { get; set; }
    }
}
