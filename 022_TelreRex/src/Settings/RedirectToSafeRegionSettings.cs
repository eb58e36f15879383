/*
 * Holds an editable copy of the server's redirect endpoint and writes it back. The public
 * constructor reads RedirectServerEndpoint from the server settings. ApplyAsync compares a clone
 * with the live settings and writes the server.brmoendpoint key only when AreStringSettingsEqual
 * reports a difference, then returns the clone. The watcher forwards settings changes for that one
 * property.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Settings;

public sealed class RedirectToSafeRegionSettings : SettingsSnapshot<RedirectToSafeRegionSettings>, IEquatable<RedirectToSafeRegionSettings>
{
    public string Endpoint { get; set; }

    /// <summary>
    /// Used by Clone to copy the endpoint without going back to the server settings.
    /// </summary>
    private RedirectToSafeRegionSettings(string endpoint)
    {
        Endpoint = endpoint;
    }

    public RedirectToSafeRegionSettings(TelreRexServerSettings properties)
    {
        Endpoint = properties.RedirectServerEndpoint;
    }

    public RedirectToSafeRegionSettings Clone() => new(Endpoint);

    internal override Task<RedirectToSafeRegionSettings> ApplyAsync(TelreRexServer server, CancellationToken cancellationToken)
    {
        // The live server settings, not a snapshot, so the comparison uses their current value.
        var oldValue = server.Settings;
        var newValue = Clone();

        if (!AreStringSettingsEqual(newValue.Endpoint, oldValue.RedirectServerEndpoint))
            SetValue(server, $"server.brmoendpoint", newValue.Endpoint);

        return Task.FromResult(newValue);
    }

    public bool Equals(RedirectToSafeRegionSettings other) => other is not null && AreStringSettingsEqual(Endpoint, other.Endpoint);

    public override bool Equals(object obj)
    {
        if (obj is null) return false;
        if (ReferenceEquals(this, obj)) return true;
        // The class is sealed, so this type test matches only this exact type, like the exact-type
        // checks of the other snapshots.
        if (obj is not RedirectToSafeRegionSettings dto) return false;
        return Equals(dto);
    }

    public static IPropertyWatcher CreateWatcher(TelreRexServer server) => new Watcher(server);

    private sealed class Watcher : PropertyWatcherBase
    {
        private readonly TelreRexServer _server;

        public Watcher(TelreRexServer server)
        {
            _server = server;
            server.Settings.PropertyChanged += SettingsOnPropertyChanged;
        }

        private void SettingsOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            if (args.PropertyName is nameof(TelreRexServerSettings.RedirectServerEndpoint))
                InvokePropertyChanged(sender, args);
        }

        public override void Dispose()
        {
            _server.Settings.PropertyChanged -= SettingsOnPropertyChanged;
            base.Dispose();
        }
    }
}
