using System.IO;
using TelreRex.Client.Localization;
using TelreRex.Client.Models;
using TelreRex.Client.SDK;

namespace TelreRex.Client
{
    /// <summary>
    /// The settings that all users of the client share on this computer, in the common settings
    /// directory. It is read before anyone signs in, so it takes no type resolver.
    /// </summary>
    public class CommonSettingsStorage(AppInformation appInfo, SettingsStorageReporter reporter)
        : FileSettingsStorage(Path.Combine(appInfo.CommonSettingsDirectory, "Common.settings"), appInfo.Version, reporter, null),
          ICommonSettingsStorage;
}
