using System;
using System.Windows;
using System.Windows.Input;
using TelreRex.Client.Helpers;

namespace TelreRex.Client.ViewModels;

/// <summary>
/// The keys pressed in the window of the key settings, which the binding editors capture as new hot
/// keys.
/// </summary>
public sealed class KeyboardSettingsHotKeyInputProvider : IHotKeysInputProvider, IDisposable
{
    private readonly Window _window;

    public KeyboardSettingsHotKeyInputProvider(Window window)
    {
        _window = window ?? throw new ArgumentNullException(nameof(window));
        _window.PreviewKeyDown += OnPreviewKeyDown;
        _window.PreviewKeyUp += OnPreviewKeyUp;
    }

    public event EventHandler<string> HotKeyPressed;

    public event EventHandler<string> HotKeyReleased;

    public void Dispose()
    {
        _window.PreviewKeyDown -= OnPreviewKeyDown;
        _window.PreviewKeyUp -= OnPreviewKeyUp;
    }

    private static string GetKeyName(KeyEventArgs e) => HotKeyCommandsConverter.GetKeyboardKeyName(e.Key == Key.System ? e.SystemKey : e.Key);

    private void OnPreviewKeyDown(object sender, KeyEventArgs e) => HotKeyPressed?.Invoke(this, GetKeyName(e));

    private void OnPreviewKeyUp(object sender, KeyEventArgs e) => HotKeyReleased?.Invoke(this, GetKeyName(e));
}
