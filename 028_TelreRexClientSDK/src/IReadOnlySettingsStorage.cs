/*
 * Reads typed settings by section and optional entry name, with a factory for the default value,
 * and signals changes made from outside.
 */
using System;

namespace TelreRex.Client.SDK;

public interface IReadOnlySettingsStorage : IDisposable {
    event EventHandler SettingsChangedFromOutside;

    T Deserialize<T>(string section, Func<T> defaultValueFactory, string entryName = null);
}
