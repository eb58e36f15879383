/*
 * Extends a stored event with a settable Photo image.
 */
namespace TelreRex.Analytics.Core;

public interface IStoredEventWithImage<TEvent> : IStoredEvent<TEvent> 
    where TEvent : AnalyticsEvent  
{
    Photo Image { get; set; }
}
