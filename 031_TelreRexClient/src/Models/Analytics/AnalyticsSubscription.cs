/*
 * Groups a channel provider with four Catel change-notification wrappers so they can be held and
 * passed around as one value. The constructor rejects null for any of the five arguments, so every
 * property is non-null for the object's whole life. The class has no behavior beyond holding these
 * references.
 */
using System;
using Catel.Data;
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models.Analytics;

internal class AnalyticsSubscription
{
    public IAnalyticsChannelProvider AnalyzeData    { get; }
    public ChangeNotificationWrapper ChannelWrapper { get; }
    public ChangeNotificationWrapper EventWrapper   { get; }
    public ChangeNotificationWrapper ObjectWrapper  { get; }
    public ChangeNotificationWrapper ConditionsWrapper { get; }

    public AnalyticsSubscription(IAnalyticsChannelProvider channelProvider
        , ChangeNotificationWrapper channelWrapper, ChangeNotificationWrapper eventWrapper
        , ChangeNotificationWrapper objectWrapper, ChangeNotificationWrapper conditionsWrapper)
    {
        this.AnalyzeData    = channelProvider  ?? throw new ArgumentNullException(nameof(channelProvider));
        this.ChannelWrapper = channelWrapper   ?? throw new ArgumentNullException(nameof(channelWrapper));
        this.EventWrapper   = eventWrapper     ?? throw new ArgumentNullException(nameof(eventWrapper));
        this.ObjectWrapper  = objectWrapper    ?? throw new ArgumentNullException(nameof(objectWrapper));
        this.ConditionsWrapper = conditionsWrapper ?? throw new ArgumentNullException(nameof(conditionsWrapper));
    }
}
