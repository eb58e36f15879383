/*
 * Describes a message that carries a server ID, an untyped event object and a key returned by
 * GetEventKey.
 */
namespace TelreRex.Analytics.SDK
{
    public interface IKafkaAnalyticsMessage
    {
        string ServerID { get; }
        object Event { get; }
        string GetEventKey();
    }
}
