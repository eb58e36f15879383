using System.Windows;
using Microsoft.Win32;
using TelreRex.UICommon.Display;

namespace TelreRex.Client.Services;

/// <summary>
/// The monitors of the computer, read again whenever the system's display settings change; a
/// monitor keeps its mark (a surveillance window is open on it) while it stays.
/// </summary>
public sealed class DisplayService : IDisplayService, IDisposable
{
    private IReadOnlyList<ScreenRectangle> _screens;

    public DisplayService()
    {
        _screens = ReadScreens([]);
        SystemEvents.DisplaySettingsChanging += OnDisplaySettingsChanging;
        SystemEvents.DisplaySettingsChanged += OnDisplaySettingsChanged;
    }

    public event EventHandler? DisplaySettingsChanging;

    public IReadOnlyList<ScreenRectangle> Screens => _screens;

    public ScreenRectangle GetDisplay(string displayId) => _screens.FirstOrDefault(s => s.ID == displayId);

    public ScreenRectangle GetPrimaryDisplay() => _screens.FirstOrDefault(s => s.Primary);

    public void DisplaySetCheck(string displayId, bool isChecked)
    {
        var screen = GetDisplay(displayId);
        if (screen != null)
        {
            screen.IsChecked = isChecked;
        }
    }

    public bool IsOnScreen(Rect rect) => _screens.Any(s => new Rect(s.Left, s.Top, s.Width, s.Height).IntersectsWith(rect));

    public void Dispose()
    {
        SystemEvents.DisplaySettingsChanging -= OnDisplaySettingsChanging;
        SystemEvents.DisplaySettingsChanged -= OnDisplaySettingsChanged;
    }

    private void OnDisplaySettingsChanging(object? sender, EventArgs e) => DisplaySettingsChanging?.Invoke(this, e);

    private void OnDisplaySettingsChanged(object? sender, EventArgs e) => _screens = ReadScreens(_screens);

    private static IReadOnlyList<ScreenRectangle> ReadScreens(IReadOnlyList<ScreenRectangle> previous)
    {
        return Screen.AllScreens.Select(s =>
        {
            var area = s.Bounds;
            var screen = new ScreenRectangle(s.DeviceName, s.Primary, area.Left, area.Top, area.Width, area.Height);
            screen.IsChecked = previous.FirstOrDefault(p => p.ID == s.DeviceName)?.IsChecked ?? false;
            return screen;
        }).ToArray();
    }
}
