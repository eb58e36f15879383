/*
 * Root event type; each instance starts with a new random Guid ID, which stays settable.
 */
namespace TelreRex.Analytics.Core
{
    using System;
    
    public abstract class AnalyticsEvent
    {
        public Guid ID { get; set; } = Guid.NewGuid();
    }
}
