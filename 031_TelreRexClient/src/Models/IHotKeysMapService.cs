using System.Collections.ObjectModel;

namespace TelreRex.Client.Models;

/// <summary>
/// The user's hot keys: which key does which command (HotKeysMapService).
/// </summary>
public interface IHotKeysMapService
{
    ReadOnlyObservableCollection<HotKeyBinding> HotKeys { get; }

    void AddHotKey(HotKeyBinding hotKeyBinding);

    void RemoveHotKey(HotKeyBinding hotKeyBinding);

    IReadOnlyList<HotKeyBinding> FindBindings(string hotKey);

    void SetDefaultKeys();
}
