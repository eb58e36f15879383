/*
 * Shows settings for several video servers at once, but only after every one of them is connected.
 * It keeps a list of servers not in the Connected state and recomputes it whenever any server
 * reports a ServerState change. Once that list is empty it builds three pages: common settings,
 * users and configurations. Each server's PropertyChanged is subscribed in the constructor and
 * released on close. Changing the selected page stops the old descriptor and restarts the new one.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using Catel;
using Catel.Data;
using Catel.MVVM;
using TelreRex.Configurator.SDK.Models;
using TelreRex.Configurator.SDK.Models.Servers;

namespace TelreRex.Configurator.ViewModels;

public class ManyServersConfiguratorViewModel : ViewModelBase
{
  /// <summary>
  /// Holds every server whose state is anything other than Connected; while it is non-empty,
  /// Settings stays empty.
  /// </summary>
  public static readonly PropertyData DisconnectedServersProperty = RegisterProperty<ManyServersConfiguratorViewModel, IReadOnlyList<IServer>>(x => x.DisconnectedServers);
  public IReadOnlyList<IServer> DisconnectedServers
  {
    get => GetValue<IReadOnlyList<IServer>>(DisconnectedServersProperty);
    set => SetValue(DisconnectedServersProperty, value);
  }

  public static readonly PropertyData ServersProperty = RegisterProperty<ManyServersConfiguratorViewModel, IReadOnlyList<IVideoServer>>(x => x.Servers);
  public IReadOnlyList<IVideoServer> Servers
  {
    get => GetValue<IReadOnlyList<IVideoServer>>(ServersProperty);
    private set => SetValue(ServersProperty, value);
  }

  public static readonly PropertyData SelectedSettingProperty = RegisterProperty<ManyServersConfiguratorViewModel, ISettingsDescriptor>(x => x.SelectedSetting, default(ISettingsDescriptor), OnSelectedSettingChanged);
  public ISettingsDescriptor SelectedSetting
  {
    get => GetValue<ISettingsDescriptor>(SelectedSettingProperty);
    set => SetValue(SelectedSettingProperty, value);
  }

  /// <summary>
  /// One token per server: creating it subscribes to PropertyChanged, and disposing it in
  /// CloseAsync unsubscribes.
  /// </summary>
  private readonly IDisposable[] _serversNotifications;

  /// <summary>
  /// Gets the settings.
  /// </summary>
  /// <value>The settings.</value>
  public ObservableCollection<ISettingsDescriptor> Settings { get; }

  public ManyServersConfiguratorViewModel(ModelsList objects)
  {
    Settings = [];

    // Only IVideoServer objects are kept; any other selected items are ignored.
    Servers = objects.Objects.OfType<IVideoServer>().ToArray();
    DisconnectedServers = Servers.Where(s => s.ServerState != ServerState.Connected).ToArray();

    _serversNotifications = Servers.Select(s => new DisposableToken<IVideoServer>
      (s, token => token.Instance.PropertyChanged += ServersNotificationsOnCollectionItemPropertyChanged,
          token => token.Instance.PropertyChanged -= ServersNotificationsOnCollectionItemPropertyChanged)).ToArray();
  }

  private void ServersNotificationsOnCollectionItemPropertyChanged(object? sender, PropertyChangedEventArgs args)
  {
    // Other property changes are ignored, because only a state change can alter which servers are
    // disconnected.
    if (args.PropertyName == nameof(IServer.ServerState))
    {
      DisconnectedServers = Servers.Where(s => s.ServerState != ServerState.Connected).ToArray();
      // This runs each time the last pending server connects, so a server that drops and
      // reconnects gets a freshly built set of pages.
      if (DisconnectedServers.Count == 0)
      {
        // all connected
        InitializeSettings();
      }
    }
  }

  protected override Task InitializeAsync()
  {
    // Covers the case where every server was already connected at construction, since no state
    // change will then arrive to trigger the build.
    if (DisconnectedServers.Count == 0)
    {
      // all connected
      InitializeSettings();
    }

    return base.InitializeAsync();
  }

  protected override Task CloseAsync()
  {
    foreach (var d in _serversNotifications)
    {
      d.Dispose();
    }

    return base.CloseAsync();
  }

  private void InitializeSettings()
  {
    // Clearing first keeps the list at exactly three pages when this runs again after a reconnect.
    Settings.Clear();

    var commonSettingsDescriptor = new ManyServersCommonSettingsDescriptor(Servers);
    Settings.Add(commonSettingsDescriptor);

    Settings.Add(new ManyServersUsersListDescriptor(Servers));

    Settings.Add(new ManyServerConfigurationsDescriptor(Servers));

    // Assigning this stops whichever page was selected before and restarts the new common page.
    SelectedSetting = commonSettingsDescriptor;
  }

  private static void OnSelectedSettingChanged(ManyServersConfiguratorViewModel sender, AdvancedPropertyChangedEventArgs args)
  {
    (args.OldValue as ISettingsDescriptor)?.InvokeStopped();
    (args.NewValue as ISettingsDescriptor)?.InvokeRestarted();
  }
}
