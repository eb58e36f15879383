using TelreRex.Client.SDK;

namespace TelreRex.ClientSettings.Services;

/// <summary>
/// The client's local security settings: the section LocalSecurity of its system settings, which
/// the client reads (LocalSecurityService). The users are edited in place on Settings, which the
/// storage writes back whenever it saves.
/// </summary>
internal sealed class SecuritySettingsProvider : ISecuritySettingsProvider
{
    private const string SectionName = "LocalSecurity";

    private readonly ISystemSettingsStorage _storage;

    public SecurityModel Settings { get; }

    public SecuritySettingsProvider(ISystemSettingsStorage storage)
    {
        _storage = storage ?? throw new ArgumentNullException(nameof(storage));
        Settings = _storage.Deserialize(SectionName, SecurityModel.Default);
        _storage.BeforeSave += OnBeforeSave;
    }

    private void OnBeforeSave(object? sender, EventArgs e) => _storage.Serialize(Settings, SectionName);

    public void Dispose()
    {
        _storage.BeforeSave -= OnBeforeSave;
    }
}
