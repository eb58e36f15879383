using System.IO;
using System.Runtime.Serialization;
using TelreRex.Client.Localization;
using TelreRex.Client.Models;
using TelreRex.Client.SDK;

namespace TelreRex.Client
{
    /// <summary>
    /// The settings the administrator keeps for the whole computer, in the system settings
    /// directory; the client settings program edits them, and the client follows.
    /// </summary>
    public class SystemSettingsStorage(AppInformation appInfo, SettingsStorageReporter reporter, DataContractResolver dataContractResolver)
        : FileSettingsStorage(Path.Combine(appInfo.SystemSettingsDirectory, "System.settings"), appInfo.Version, reporter, dataContractResolver),
          ISystemSettingsStorage;
}
