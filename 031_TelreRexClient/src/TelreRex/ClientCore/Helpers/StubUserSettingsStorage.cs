using TelreRex.Client.SDK;

namespace TelreRex.ClientCore.Helpers;

/// <summary>
/// User settings that live only in memory and start from one given value: a search that must not
/// read or change the profile's saved one (the sensor's events) gets this.
/// </summary>
public sealed class StubUserSettingsStorage(object initialValue) : IUserSettingsStorage
{
    private readonly Dictionary<(string Section, string? Entry), object?> _values = new();

    public event EventHandler? SettingsChangedFromOutside { add { } remove { } }

    public event EventHandler? BeforeSave;

    public bool IgnoreSave { get; set; }

    public T Deserialize<T>(string section, Func<T> defaultValueFactory, string? entryName = null)
    {
        if (_values.TryGetValue((section, entryName), out var value) && value is T stored)
            return stored;
        return initialValue is T initial ? initial : defaultValueFactory();
    }

    public void Serialize<T>(T value, string section, string? entryName = null) => _values[(section, entryName)] = value;

    public void RemoveSection(string sectionName, string? entryName = null) => _values.Remove((sectionName, entryName));

    public void Save()
    {
        if (!IgnoreSave)
            BeforeSave?.Invoke(this, EventArgs.Empty);
    }

    public void Dispose()
    {
    }
}
