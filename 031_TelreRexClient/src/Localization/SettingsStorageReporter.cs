using TelreRex.Client.SDK;
using static TelreRex.Client.Localization.Global;

namespace TelreRex.Client.Localization;

/// <summary>
/// Writes the failures of the settings files (profiles, common and system settings) to the
/// client's events log.
/// </summary>
public class SettingsStorageReporter(IAppEventsLog appEventsLog) : IBinaryDataStorageReporter
{
    private IAppEventsLog AppEventsLog { get; } = appEventsLog ?? throw new ArgumentNullException(nameof(appEventsLog));

    public void LoadError(string path, Exception exception) => Report(Language.ProfileLoadError, path, exception);

    public void EntryLoadError(string entryName, Exception exception) => Report(Language.ProfileEntryLoadError, entryName, exception);

    /// <summary>
    /// The file was written by a newer client.
    /// </summary>
    public void VersionError(string path, Version fileVersion, Version appVersion)
        => AppEventsLog.Error(Markers.System, $"{Language.ProfileVersionError} {path}: {fileVersion} > {appVersion}");

    public void SaveError(string path, Exception exception) => Report(Language.ProfileSaveError, path, exception);

    public void BackupError(string path, Exception exception) => Report(Language.ProfileBackupError, path, exception);

    public void ReplaceError(string path, Exception exception) => Report(Language.ProfileReplaceError, path, exception);

    public void BeforeSaveError(string path, Exception exception) => Report(Language.ProfileBeforeSaveError, path, exception);

    public void DeserializationError(string section, Exception exception) => Report(Language.ProfileDeserializationError, section, exception);

    public void SerializationError(string section, Exception exception) => Report(Language.ProfileSerializationError, section, exception);

    public void RemoveSectionError(string section, Exception exception) => Report(Language.ProfileRemoveSectionError, section, exception);

    /// <summary>
    /// The file could not be read and its backup was loaded instead.
    /// </summary>
    public void BackupProfileHasBeenUsed(string path)
        => AppEventsLog.Notify(Markers.System, $"{Language.BackupProfileHasBeenUsed} {path}");

    public void InconsistentStateError(string id)
        => AppEventsLog.Error(Markers.System, $"{Language.BinaryDataStorageInconsistentStateError} {id}");

    public void StreamReadError(string entryFullName, Exception exception)
        => Report(Language.BinaryDataStorageStreamReadError, entryFullName, exception);

    public void StreamWriteError(string entryName, Exception exception)
        => Report(Language.BinaryDataStorageStreamWriteError, entryName, exception);

    private void Report(string text, string subject, Exception exception)
        => AppEventsLog.Error(Markers.System, $"{text} {subject}: {exception.Message}", exception: exception);
}
