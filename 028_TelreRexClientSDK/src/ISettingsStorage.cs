// ReSharper disable UnusedMember.Global

namespace TelreRex.Client.SDK;

/// <summary>
/// A writable store on top of the read-only one; Dispose releases it.
/// </summary>
public interface ISettingsStorage : IReadOnlySettingsStorage, IDisposable {
    /// <summary>
    /// Значение можно изменить только слева направо. Значение true -> false не отменяет предыдущих сохранений
    /// </summary>
    bool IgnoreSave { get; set; }
    /// <summary>
    /// Raised by Save before writing, so subscribers can put their pending values in first.
    /// </summary>
    event EventHandler BeforeSave;
    void Save();



    /// <summary>
    /// Without an entryName the value is written to the section as a whole.
    /// </summary>
    void Serialize<T>(T value, string section, string? entryName = null);
    /// <summary>
    /// Without an entryName the whole section is removed.
    /// </summary>
    void RemoveSection(string sectionName, string? entryName = null);
}
