using System.Windows;
using MahApps.Metro.Controls;

namespace TelreRex.Client.Services;

/// <summary>
/// Where a surveillance window stands and whether it is maximized.
/// </summary>
public sealed class CustomWindowPlacement
{
    public Rect Position { get; set; }

    public bool IsMaximized { get; set; }
}

/// <summary>
/// A window's placement kept in the client's window settings: Reload reads it (null when its
/// monitor is gone), Save writes a new one.
/// </summary>
public sealed class CustomWindowSettings : IWindowPlacementSettings
{
    private readonly Func<CustomWindowPlacement?> _loadSettings;
    private readonly Action<CustomWindowPlacement> _saveSettings;

    public CustomWindowSettings(Func<CustomWindowPlacement?> loadSettings, Action<CustomWindowPlacement> saveSettings)
    {
        _loadSettings = loadSettings ?? throw new ArgumentNullException(nameof(loadSettings));
        _saveSettings = saveSettings ?? throw new ArgumentNullException(nameof(saveSettings));
    }

    public CustomWindowPlacement? Placement { get; private set; }

    public void Reload() => Placement = _loadSettings();

    public void Save(CustomWindowPlacement placement)
    {
        Placement = placement;
        _saveSettings(placement);
    }
}
