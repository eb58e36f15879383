using JetBrains.Annotations;
using TelreRex.Settings;
using TelreRex.Utils;
using System.ComponentModel;

namespace TelreRex;

/// <summary>
/// One instance exists for each audio input slot. Live and archive rights are derived from the
/// access object and the server's security checker, so this class forwards their changes as
/// notifications.
/// </summary>
public class AudioInputProperties : NotifyObject
{
    internal AudioInputProperties(TelreRexServer server, int channelID)
    {
        Server = server;
        ChannelID = channelID;
        // Without this subscription, changes to Access would not update the bound CanReadArchive
        // and CanRealtimeVideo values.
        Access.PropertyChanged += Access_PropertyChanged;
    }

    private void Access_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Play rights drive archive playback, and Read rights drive live listening.
        if (e.PropertyName == nameof(TelreRexAccess.Play))
        {
            OnPropertyChanged(nameof(CanReadArchive));
        }
        else if (e.PropertyName == nameof(TelreRexAccess.Read))
        {
            OnPropertyChanged(nameof(CanRealtimeVideo));
        }
    }

    private bool _isEnabled = false;
    private int _device;
    private string? _caption;
    private string? _title1251;

    /// <summary>
    /// Определяет включена ли данная аудиодорожка
    /// </summary>
    [ServerSetting(@"enabled")]
    public bool IsEnabled
    {
        get => _isEnabled; private set => SetProperty(ref _isEnabled, value);
    }

    /// <summary>
    /// Определяет тип аудиоустройства. 0 - обычный микрофон, 2 - звук камеры.
    /// Встренный (0) микрофон можно отключить только отключив саму камеру видеонаблюдения, поэтому эта опция работает только для файловых микрофонов.
    /// В версии DVRIP v3 эти параметры были переставлены местами!
    /// </summary>
    [ServerSetting(@"device")]
    public int Device
    {
        get => _device; private set => SetProperty(ref _device, value);
    }

    /// <summary>
    /// Название дорожки. Изменение параметра names.[0] меняет заголовок только для одного текущего канала. Этот параметр меняет заголовок для всех каналов с идентификатором UID.
    /// </summary>
    [PublicAPI]
    public string Caption => Title1251 ?? CaptionOldEncoding;

    [ServerSetting(@"caption.text")]
    private string? CaptionOldEncoding
    {
        // Both backing setters notify for Caption rather than for their own names, because Caption
        // is the value bound outside.
        get => _caption; set => SetProperty(ref _caption, value, nameof(Caption));
    }

    [ServerSetting(@"title1251", IsEncoding1251 = true)]
    private string? Title1251
    {
        get => _title1251; set => SetProperty(ref _title1251, value, nameof(Caption));
    }

    /// <summary>
    /// Регистратор для которого предназначены эти аудиодорожки.
    /// </summary>
    [PublicAPI]
    public TelreRexServer Server { get; }

    /// <summary>
    /// Номер аудиодорожки, начиная с нуля.
    /// </summary>
    [PublicAPI]
    public int ChannelID { get; }

    /// <summary>
    /// Включен ли доступ к онлайну этой дорожки.
    /// </summary>
    [PublicAPI]
    public bool CanRealtimeVideo => Server.SecurityChecker.CanConnectAudio(this);

    /// <summary>
    /// Включен ли доступ к архиву этой дорожки.
    /// </summary>
    [PublicAPI]
    public bool CanReadArchive => Server.SecurityChecker.CanPlayAudioArchive(this);

    internal void CurrentUserAccessReadChanged()
    {
        OnPropertyChanged(nameof(CanRealtimeVideo));
    }

    /// <summary>
    /// Write and PTZ rights affect none of the derived properties here, so these two hooks raise
    /// nothing.
    /// </summary>
    internal void CurrentUserAccessWriteChanged()
    {
    }

    internal void CurrentUserAccessPtzChanged()
    {
    }

    internal void CurrentUserAccessPlayerChanged()
    {
        OnPropertyChanged(nameof(CanReadArchive));
    }

    /// <summary>
    /// Refreshes both derived rights at once, for changes that can affect either one.
    /// </summary>
    internal void UpdateSecurity()
    {
        OnPropertyChanged(nameof(CanRealtimeVideo));
        OnPropertyChanged(nameof(CanReadArchive));
    }

    [ServerSetting(@"access")] public TelreRexAccess Access { get; } = new();

    /// <summary>
    /// Если <strong><c>true</c></strong>, то данный аудиоблок записывает звук, в противном случае это значение будет <strong><c>false</c></strong>.
    /// </summary>
    [ServerSetting(@"recorded")]
    public ArrayProperties<bool> IsRecorded { get; } = new(false);
}
