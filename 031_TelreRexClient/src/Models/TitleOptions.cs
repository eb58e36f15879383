/*
 * Keeps six title visibility flags in a user settings section. TitleOptionsSection is the
 * serialized shape, and UserProfileTitleOptions is the live, change-notifying copy. The live
 * object loads the section once in its constructor and writes it back whenever storage raises
 * BeforeSave. On Dispose it unsubscribes and then writes it once more. Copying in both directions
 * goes through TitleOptionsEx.CopyTo.
 */
using System;
using System.Runtime.Serialization;
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models;

[DataContract(Namespace = "")]
[Enterprise]
public class TitleOptionsSection : ITitleOptions
{
    /// <summary>
    /// EmitDefaultValue refers to the type default: a flag is omitted when it is false, not when it
    /// equals the true initializer.
    /// </summary>
    [DataMember(Name = "RTVisibleTime", EmitDefaultValue = false)]
    public bool RTVisibleTime { get; set; } = true;

    [DataMember(Name = "RTVisibleDate", EmitDefaultValue = false)]
    public bool RTVisibleDate { get; set; } = true;

    [DataMember(Name = "RTVisibleChannel", EmitDefaultValue = false)]
    public bool RTVisibleChannel { get; set; } = true;

    [DataMember(Name = "ARVisibleDate", EmitDefaultValue = false)]
    public bool ARVisibleDate { get; set; } = true;

    [DataMember(Name = "ARVisibleChannel", EmitDefaultValue = false)]
    public bool ARVisibleChannel { get; set; } = true;

    [DataMember(Name = "ARVisibleTime", EmitDefaultValue = false)]
    public bool ARVisibleTime { get; set; } = true;
}

public class UserProfileTitleOptions : NotifyObject, ITitleOptions, IDisposable
{
    const string SectionName = "TitleOptions";

    public UserProfileTitleOptions(IUserSettingsStorage storage)
    {
        Storage = storage ?? throw new ArgumentNullException(nameof(storage));

        TitleOptionsEx.CopyTo(Deserialize(), this);

        // Subscribed only after the stored values are copied in, so a save cannot write the
        // initial defaults over them.
        Storage.BeforeSave += Settings_BeforeSave;
    }

    IUserSettingsStorage Storage { get; }

    ITitleOptions Deserialize()
    {
        return Storage.Deserialize(SectionName, () => new TitleOptionsSection());
    }

    void Settings_BeforeSave(object? sender, EventArgs args)
    {
        Save();
    }

    void Save()
    {
        // Each save fills a fresh section object rather than serializing this notifying object.
        var options = new TitleOptionsSection();
        TitleOptionsEx.CopyTo(this, options);
        Storage.Serialize(options, SectionName);
    }

    public bool RTVisibleTime
    {
        get => _rtVisibleTime;
        set => SetProperty(ref _rtVisibleTime, value);
    }

    public bool RTVisibleDate
    {
        get => _rtVisibleDate;
        set => SetProperty(ref _rtVisibleDate, value);
    }

    public bool RTVisibleChannel
    {
        get => _rtVisibleChannel;
        set => SetProperty(ref _rtVisibleChannel, value);
    }

    public bool ARVisibleDate
    {
        get => _arVisibleDate;
        set => SetProperty(ref _arVisibleDate, value);
    }


    public bool ARVisibleChannel
    {
        get => _arVisibleChannel;
        set => SetProperty(ref _arVisibleChannel, value);
    }

    public bool ARVisibleTime
    {
        get => _arVisibleTime;
        set => SetProperty(ref _arVisibleTime, value);
    }

    /// <summary>
    /// True defaults match the section's initializers and last only until the constructor copies in
    /// the stored values.
    /// </summary>
    bool _rtVisibleTime = true;
    bool _rtVisibleDate = true;
    bool _rtVisibleChannel = true;
    bool _arVisibleDate = true;
    bool _arVisibleChannel = true;
    bool _arVisibleTime = true;

    public void Dispose()
    {
        // Unsubscribing first and then saving writes the final values once, even if storage raises
        // no further BeforeSave.
        Storage.BeforeSave -= Settings_BeforeSave;
        Save();
    }
}
