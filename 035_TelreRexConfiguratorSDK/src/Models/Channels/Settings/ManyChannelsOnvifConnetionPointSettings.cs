/*
 * Presents the ONVIF connection settings of several video channels as one editable set. The
 * constructor asks each channel for its own settings object. It reads their IP, ports, login and
 * password into shared fields that hold the common value, or null when the channels disagree, and
 * then subscribes to each object's PropertyChanged. Writing a shared property pushes the value to
 * every per-channel object. Change events from those objects recompute the matching shared value,
 * its AreXTheSame flag or the change flags. A counter mutes those events while saving and
 * re-reading, and Dispose removes the subscriptions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Configurator.SDK.Models.Channels.Settings;

public class ManyChannelsOnvifConnetionPointSettings : NotifyObject, IOnvifConnectionPointSettings
{
    private string? _ip;
    private int? _port;
    private int? _portOnvif;
    private string? _login;
    private string? _password;
    private bool _areIPsTheSame;
    private bool _arePortsTheSame;
    private bool _arePortsOnvifTheSame;
    private bool _areLoginsTheSame;
    private bool _arePasswordsTheSame;
    private bool _hasUnsavedChanges;
    private bool _hasExternalChanges;

    /// <summary>
    /// One settings object per channel, in channel order; every shared value and flag is derived
    /// from this array.
    /// </summary>
    private IOnvifConnectionPointSettings[] _settings;
    /// <summary>
    /// Tokens whose disposal unsubscribes SettingsOnPropertyChanged from each per-channel object.
    /// </summary>
    private readonly IDisposable[] _notifications;
    /// <summary>
    /// Nesting depth of open ignore monitors; while it is above zero, SettingsOnPropertyChanged
    /// returns at once. Interlocked keeps increments and decrements of overlapping monitors from
    /// being lost.
    /// </summary>
    private int _ignorePropertyChangedCounter;

    public string? IP
    {
        get => _ip;
        set => SetProperty(ref _ip, value, (s, newValue) => s.IP = newValue);
    }

    public int? Port
    {
        get => _port;
        set => SetProperty(ref _port, value, (s, newValue) => s.Port = newValue);
    }

    public int? PortOnvif
    {
        get => _portOnvif;
        set => SetProperty(ref _portOnvif, value, (s, newValue) => s.PortOnvif = newValue);
    }

    public string? Login
    {
        get => _login;
        set => SetProperty(ref _login, value, (s, newValue) => s.Login = newValue);
    }

    public string? Password
    {
        get => _password;
        set => SetProperty(ref _password, value, (s, newValue) => s.Password = newValue);
    }

    /// <summary>
    /// Flags like this one are written only through UpdateProperty, which raises their change
    /// notification by name; the private setter itself raises none.
    /// </summary>
    public bool AreIPsTheSame
    {
        get => _areIPsTheSame;
        private set => _areIPsTheSame = value;
    }

    public bool ArePortsTheSame
    {
        get => _arePortsTheSame;
        private set => _arePortsTheSame = value;
    }

    public bool ArePortsOnvifTheSame
    {
        get => _arePortsOnvifTheSame;
        private set => _arePortsOnvifTheSame = value;
    }

    public bool AreLoginsTheSame
    {
        get => _areLoginsTheSame;
        private set => _areLoginsTheSame = value;
    }

    public bool ArePasswordsTheSame
    {
        get => _arePasswordsTheSame;
        private set => _arePasswordsTheSame = value;
    }

    /// <summary>
    /// If the value equals the stored one, nothing happens, so assigning null while the channels
    /// disagree (field already null) touches no channel. Otherwise every per-channel object is
    /// written first, and then the base overload stores the value and notifies under the caller's
    /// name.
    /// </summary>
    private void SetProperty<T>(ref T variable, T value, Action<IOnvifConnectionPointSettings, T> set, [CallerMemberName] string? propertyName = null)
    {
        if (Equals(variable, value))
            return;

        // Per-channel change events are not muted here, so any event raised by a per-channel
        // object can run SettingsOnPropertyChanged and recompute this field and its flag before
        // the final store.
        foreach (IOnvifConnectionPointSettings s in _settings)
        {
            set(s, value);
        }

        SetProperty(ref variable, value, propertyName);
    }

    /// <summary>
    /// Recomputed from all channels whenever one of them raises HasUnsavedChanges; SaveAsync resets
    /// it to false.
    /// </summary>
    public bool HasUnsavedChanges
    {
        get => _hasUnsavedChanges;
        private set => SetProperty(ref _hasUnsavedChanges, value);
    }

    public bool HasExternalChanges
    {
        get => _hasExternalChanges;
        private set => SetProperty(ref _hasExternalChanges, value);
    }

    public ManyChannelsOnvifConnetionPointSettings(IReadOnlyList<IVideoChannel> channels)
    {
        if (channels == null)
            throw new ArgumentNullException(nameof(channels));

        // An empty channel list gives an empty array; the shared values then stay null and every
        // flag false.
        _settings = channels.Select(channel => channel.CreateOnvifConnectionSettings()).Cast<IOnvifConnectionPointSettings>().ToArray();

        // Shared values are read before subscribing, so this first read causes no per-channel
        // event handling.
        InitPropertiesFrom(_settings);

        _notifications = _settings
            .Select(s => new Catel.DisposableToken<IOnvifConnectionPointSettings>(s,
                t => t.Instance.PropertyChanged += SettingsOnPropertyChanged,
                t => t.Instance.PropertyChanged -= SettingsOnPropertyChanged))
            .ToArray();
    }

    public void Dispose()
    {
        foreach (IDisposable notification in _notifications)
        {
            notification.Dispose();
        }
    }

    /// <summary>
    /// Saves all channels concurrently and waits for all of them, ignoring the events they raise
    /// meanwhile. Afterwards it re-reads the shared values and clears both change flags. If any
    /// save throws, WhenAll rethrows, the monitor is still disposed, and the re-read and reset are
    /// skipped.
    /// </summary>
    public async Task SaveAsync(Action<string> trace, CancellationToken cancellationToken, bool suppressReconnection = false)
    {
        using (CreateIgnorePropertyChangedMonitor())
        {
            await Task.WhenAll(_settings.Select(s => s.SaveAsync(trace, cancellationToken, suppressReconnection)))
                .ConfigureAwait(false);
        }

        InitPropertiesFrom(_settings);

        HasUnsavedChanges = HasExternalChanges = false;
    }

    /// <summary>
    /// Each shared value wins when set; otherwise the channel's own value is used. For the ONVIF
    /// port, a channel value of 0 falls back to 80. For example, a null PortOnvif with channel port
    /// 0 gives 80, and with channel port 8080 gives 8080.
    /// </summary>
    public OnvifConnectionPointInfo GetCurrentFor(TelreRexChannel videoChannel)
    {
        return new OnvifConnectionPointInfo(
            IP ?? videoChannel.IPAddress,
            PortOnvif ?? (videoChannel.PortOnvif != 0 ? videoChannel.PortOnvif : 80),
            Login ?? videoChannel.UserName,
            Password ?? videoChannel.Password);
    }

    /// <summary>
    /// Always throws NotSupportedException.
    /// </summary>
    public Task RefreshChannelPasswordAsync(CancellationToken cancellationToken)
        => throw new NotSupportedException();

    /// <summary>
    /// The token increments the ignore counter when created and decrements it when disposed. Use it
    /// in a using block so that the counter returns to its previous value even on exceptions.
    /// </summary>
    private IDisposable CreateIgnorePropertyChangedMonitor() =>
        new Catel.DisposableToken(this,
            _ => Interlocked.Increment(ref _ignorePropertyChangedCounter),
            _ => Interlocked.Decrement(ref _ignorePropertyChangedCounter));

    private void InitPropertiesFrom(IOnvifConnectionPointSettings[] settings)
    {
        using (CreateIgnorePropertyChangedMonitor())
        {
            UpdateProperty(ref _ip, s => s.IP, nameof(IP), ref _areIPsTheSame, nameof(AreIPsTheSame), settings);
            UpdateProperty(ref _port, s => s.Port, nameof(Port), ref _arePortsTheSame, nameof(ArePortsTheSame), settings);
            UpdateProperty(ref _portOnvif, s => s.PortOnvif, nameof(PortOnvif), ref _arePortsOnvifTheSame, nameof(ArePortsOnvifTheSame), settings);
            UpdateProperty(ref _login, s => s.Login, nameof(Login), ref _areLoginsTheSame, nameof(AreLoginsTheSame), settings);
            UpdateProperty(ref _password, s => s.Password, nameof(Password), ref _arePasswordsTheSame, nameof(ArePasswordsTheSame), settings);
        }
    }

    /// <summary>
    /// If every object's value equals the first one's, the shared value becomes that value and the
    /// flag true; otherwise they become default (null) and false. Example: ports 554 and 554 give
    /// 554/true, while 554 and 8554 give null/false. An empty array gives null/false. The base
    /// SetProperty is used, so channels are only read here, never written.
    /// </summary>
    private void UpdateProperty<T>(ref T variable, Func<IOnvifConnectionPointSettings, T> getValue, string propertyName,
        ref bool theSameVariable, string theSamePropertyName, IOnvifConnectionPointSettings[] settings)
    {
        IOnvifConnectionPointSettings? firstSettings = settings.FirstOrDefault();
        if (firstSettings != null)
        {
            T firstValue = getValue(firstSettings);
            bool theSame = settings.All(s => Equals(getValue(s), firstValue));
            SetProperty(ref variable, theSame ? firstValue : default, propertyName);
            SetProperty(ref theSameVariable, theSame, theSamePropertyName);
        }
        else
        {
            SetProperty(ref variable, default, propertyName);
            SetProperty(ref theSameVariable, false, theSamePropertyName);
        }
    }

    private void UpdateTheSameProperty<T>(Func<IOnvifConnectionPointSettings, T> getValue, ref bool theSameVariable, string theSamePropertyName,
        IOnvifConnectionPointSettings[] settings)
            where T : struct
    {
        IOnvifConnectionPointSettings? firstSettings = settings.FirstOrDefault();
        if (firstSettings != null)
        {
            T firstValue = getValue(firstSettings);
            bool theSame = settings.All(s => Equals(getValue(s), firstValue));
            SetProperty(ref theSameVariable, theSame, theSamePropertyName);
        }
        else
        {
            SetProperty(ref theSameVariable, false, theSamePropertyName);
        }
    }

    /// <summary>
    /// Routes a per-channel change to the recomputation for that property name and ignores all
    /// other names.
    /// </summary>
    private void SettingsOnPropertyChanged(object sender, PropertyChangedEventArgs args)
    {
        if (_ignorePropertyChangedCounter > 0)
            return;

        switch (args.PropertyName)
        {
            case nameof(IP):
                UpdateProperty(ref _ip, s => s.IP, nameof(IP), ref _areIPsTheSame, nameof(AreIPsTheSame), _settings);
                break;
            case nameof(Port):
                UpdateProperty(ref _port, s => s.Port, nameof(Port), ref _arePortsTheSame, nameof(ArePortsTheSame), _settings);
                break;
            case nameof(PortOnvif):
                UpdateProperty(ref _portOnvif, s => s.PortOnvif, nameof(PortOnvif), ref _arePortsOnvifTheSame, nameof(ArePortsOnvifTheSame), _settings);
                break;
            case nameof(Login):
                UpdateProperty(ref _login, s => s.Login, nameof(Login), ref _areLoginsTheSame, nameof(AreLoginsTheSame), _settings);
                break;
            case nameof(Password):
                UpdateProperty(ref _password, s => s.Password, nameof(Password), ref _arePasswordsTheSame, nameof(ArePasswordsTheSame), _settings);
                break;
            case nameof(HasExternalChanges):
                UpdateHasExternalChanges();
                break;
            case nameof(HasUnsavedChanges):
                UpdateHasUnsavedChanges();
                break;
        }
    }

    /// <summary>
    /// Computed over all channels rather than just the sender, so the flag clears only when none of
    /// them has unsaved changes.
    /// </summary>
    private void UpdateHasUnsavedChanges() => HasUnsavedChanges = _settings.Any(s => s.HasUnsavedChanges);

    private void UpdateHasExternalChanges() => HasExternalChanges = _settings.Any(s => s.HasExternalChanges);
}
