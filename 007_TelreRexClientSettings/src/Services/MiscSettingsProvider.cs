using System.ComponentModel;
using TelreRex.ClientSettings.Helpers;
using TelreRex.ClientSettings.Models;

namespace TelreRex.ClientSettings.Services;

/// <summary>
/// The misc settings as they stand on this computer: AutoRunApp is the client's value under the
/// Run key of HKLM, read at start and written whenever the setting changes.
/// </summary>
internal sealed class MiscSettingsProvider : IMiscSettingsProvider
{
    private readonly AutoRunAppValue _autoRunApp = new();

    public MiscSettingsModel Settings { get; }

    public MiscSettingsProvider()
    {
        Settings = MiscSettingsModel.Default();
        Settings.AutoRunApp = _autoRunApp.IsAutoRunEnabled;
        Settings.PropertyChanged += OnSettingsChanged;
    }

    private void OnSettingsChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(MiscSettingsModel.AutoRunApp))
        {
            _autoRunApp.IsAutoRunEnabled = Settings.AutoRunApp;
        }
    }

    public void Dispose()
    {
        Settings.PropertyChanged -= OnSettingsChanged;
    }
}
