namespace TelreRex.Analytics.SDK.Http;

/// <summary>
/// The server refused the Kafka settings (its broker could not be used with them).
/// </summary>
[Serializable]
public class KafkaSettingsErrorException : Exception
{
    public KafkaSettingsErrorException(string message) : base(message) { }
}
