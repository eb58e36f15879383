namespace TelreRex.Analytics.SDK;

/// <summary>
/// A message of the server's event stream: the server it comes from and its event. Each kind of
/// message names its own key.
/// </summary>
public abstract record KafkaAnalyticsMessage<TEvent>(string ServerID, TEvent Event) : IKafkaAnalyticsMessage
{
    object IKafkaAnalyticsMessage.Event => Event;

    public abstract string GetEventKey();
}
