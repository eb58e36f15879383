using System.IO;
using System.Runtime.Serialization;
using TelreRex.Client.Localization;
using TelreRex.Client.Models;
using TelreRex.Client.SDK;

namespace TelreRex.Client
{
    /// <summary>
    /// The profile of the signed-in user: a settings file named after the login in the profiles
    /// directory. The client settings program copies, imports and deletes these files.
    /// </summary>
    public class UserSettingsStorage : FileSettingsStorage, IUserSettingsStorage
    {
        public const string Extension = ".profile";

        private const string DefaultProfileName = "default";

        public UserSettingsStorage(ICurrentUser currentUser, AppInformation appInfo, SettingsStorageReporter reporter,
            DataContractResolver dataContractResolver)
            : base(GetProfilePath(appInfo.UserSettingsDirectory, GetProfileName(currentUser)), appInfo.Version, reporter,
                dataContractResolver)
        {
        }

        /// <summary>
        /// The names of the profiles in the directory, without the extension; none when the
        /// directory does not exist.
        /// </summary>
        public static IReadOnlyList<string> FindAvailableProfiles(string directory)
        {
            if (!Directory.Exists(directory))
                return [];

            return Directory.GetFiles(directory, "*" + Extension)
                .Select(Path.GetFileNameWithoutExtension)
                .OrderBy(name => name, StringComparer.CurrentCultureIgnoreCase)
                .ToArray()!;
        }

        /// <summary>
        /// Deletes the profile and its backup.
        /// </summary>
        public static void DeleteUserProfile(string directory, string profileName)
        {
            var path = GetProfilePath(directory, profileName);
            File.Delete(path);
            File.Delete(path + ".bak");
        }

        private static string GetProfilePath(string directory, string profileName)
            => Path.Combine(directory, profileName + Extension);

        /// <summary>
        /// The login, with the characters a file name cannot hold replaced.
        /// </summary>
        private static string GetProfileName(ICurrentUser currentUser)
        {
            var login = currentUser?.LoginName;
            if (string.IsNullOrWhiteSpace(login))
                return DefaultProfileName;

            var invalid = Path.GetInvalidFileNameChars();
            return new string(login.Select(c => invalid.Contains(c) ? '_' : c).ToArray());
        }
    }
}
