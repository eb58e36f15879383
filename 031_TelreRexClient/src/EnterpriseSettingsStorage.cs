using System.Runtime.Serialization;
using TelreRex.Client.Localization;

namespace TelreRex.Client
{
    /// <summary>
    /// The user's profile as the enterprise server keeps it (the bytes of a profile file). Values
    /// written to it last for the session; it is never saved.
    /// </summary>
    public class EnterpriseSettingsStorage(byte[] bytes, System.Version version, SettingsStorageReporter reporter, DataContractResolver dataContractResolver)
        : FileSettingsStorage(bytes, version, reporter, dataContractResolver);
}
