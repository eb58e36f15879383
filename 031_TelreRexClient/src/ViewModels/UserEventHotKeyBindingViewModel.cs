/*
 * Edits one hot-key binding that runs a user event on a server. The user picks one of the servers
 * that are online and have an archive, then one of that server's user events, and each pick is
 * copied into the model's uuid or id field and name field. InitializeAsync restores the saved
 * picks and raises the not-found flags when it can't match them. After initialization, picking
 * another server clears the event and reloads the event list with a two-second timeout. When the
 * model's hot key changes, every other binding that has the same key loses it.
 */
using TelreRex.Client.Models;
using System;
using System.Threading;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Catel.Collections;
using Catel.Data;
using Catel.MVVM;
using TelreRex.Client.SDK;
using ModelBase = Catel.Data.ModelBase;
using PropertyChangedEventArgs = System.ComponentModel.PropertyChangedEventArgs;

namespace TelreRex.Client.ViewModels;

public class UserEventHotKeyBindingViewModel: ViewModelBase
{
  public static readonly PropertyData ModelProperty =
    RegisterProperty<UserEventHotKeyBindingViewModel, UserEventHotKeyBinding>(x => x.Model);

  /// <summary>
  /// With SupportIEditableObject off, Catel does not wrap the model in BeginEdit/CancelEdit, so
  /// values written to it are not rolled back.
  /// </summary>
  [Model(SupportIEditableObject = false)]
  public UserEventHotKeyBinding Model
  {
    get => GetValue<UserEventHotKeyBinding>(ModelProperty);
    private set => SetValue(ModelProperty, value);
  }

  private IHotKeysMapService HotKeysMapService { get; }

  public UserEventHotKeyBindingViewModel(
    UserEventHotKeyBinding model,
    IServerProvider serverProvider,
    IHotKeysMapService hotKeysMapService)
  {
    if (serverProvider == null) throw new ArgumentNullException(nameof(serverProvider));
    Model = model ?? throw new ArgumentNullException(nameof(model));

    HotKeysMapService = hotKeysMapService ?? throw new ArgumentNullException(nameof(hotKeysMapService));
    // Example: a binding saved for a server that is now offline finds no match in InitializeAsync,
    // so IsTargetServerNotFound becomes true.
    VideoServers = new ObservableCollection<IServer>(serverProvider.Servers.Where(x => x.Archive != null && x.ServerState == ServerState.Online));
    UserEvents = new ObservableCollection<IAutomationUserEvent>();
    
    IsTargetServerNotFound = false;
    IsUserEventNotFound = false;
  }

  public ObservableCollection<IServer> VideoServers { get; }
  public ObservableCollection<IAutomationUserEvent> UserEvents { get; }

  public static readonly PropertyData TargetServerProperty =
    RegisterProperty<UserEventHotKeyBindingViewModel, IServer>(x => x.TargetServer);

  public IServer TargetServer
  {
    get => GetValue<IServer>(TargetServerProperty);
    set => SetValue(TargetServerProperty, value);
  }

  public static readonly PropertyData UserEventProperty =
    RegisterProperty<UserEventHotKeyBindingViewModel, IAutomationUserEvent>(x => x.UserEvent);

  public IAutomationUserEvent UserEvent
  {
    get => GetValue<IAutomationUserEvent>(UserEventProperty);
    set => SetValue(UserEventProperty, value);
  }

  public static readonly PropertyData IsTargetServerNotFoundProperty =
    RegisterProperty<UserEventHotKeyBindingViewModel, bool>(x => x.IsTargetServerNotFound);

  public bool IsTargetServerNotFound
  {
    get => GetValue<bool>(IsTargetServerNotFoundProperty);
    private set => SetValue(IsTargetServerNotFoundProperty, value);
  }

  public static readonly PropertyData IsUserEventNotFoundProperty =
    RegisterProperty<UserEventHotKeyBindingViewModel, bool>(x => x.IsUserEventNotFound);

  public bool IsUserEventNotFound
  {
    get => GetValue<bool>(IsUserEventNotFoundProperty);
    private set => SetValue(IsUserEventNotFoundProperty, value);
  }

  public static readonly PropertyData TargetServerNameProperty =
    RegisterProperty<UserEventHotKeyBindingViewModel, string>(x => x.TargetServerName);

  /// <summary>
  /// This mirrors the model's stored name through Catel's mapping, so the saved name still shows
  /// when the server itself is not found.
  /// </summary>
  [ViewModelToModel(nameof(Model), nameof(Model.TargetServerName))]
  public string TargetServerName => GetValue<string>(TargetServerNameProperty);

  public static readonly PropertyData UserEventNameProperty =
    RegisterProperty<UserEventHotKeyBindingViewModel, string>(x => x.UserEventName);

  [ViewModelToModel(nameof(Model), nameof(Model.UserEventName))]
  public string UserEventName => GetValue<string>(UserEventNameProperty);

  protected override async Task InitializeAsync()
  {
    // A binding with no saved server uuid, such as a newly added one, restores nothing, and both
    // flags stay false.
    if (Model.TargetServerUuid != null)
    {
      // This assignment also passes through OnPropertyChanged, which writes the same uuid and name
      // back into the model.
      TargetServer = VideoServers.FirstOrDefault(x => x.Uuid == Model.TargetServerUuid);
      IsTargetServerNotFound = TargetServer == null;
      
      try
      {
        await UpdateUserEventsAsync().ConfigureAwait(false);
      }
      catch (Exception)
      {
      }

      // If the server was not found or its events could not be read, UserEvents stays empty, so
      // the event is reported as not found too.
      UserEvent = UserEvents.FirstOrDefault(x => x.Id == Model.UserEventId);
      IsUserEventNotFound = UserEvent == null;
    }

    await base.InitializeAsync().ConfigureAwait(false);
  }

  /// <summary>
  /// async void because this is an event-style override, so a failed or timed-out event request is
  /// caught here: the event list stays as it is and the change is still announced.
  /// </summary>
  protected override async void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
  {
    switch (e.PropertyName)
    {
      // Setting the server to null leaves the model as it is, so the previously saved uuid and
      // name remain.
      case nameof(TargetServer) when TargetServer is not null:
        Model.TargetServerUuid = TargetServer.Uuid;
        Model.TargetServerName = TargetServer.Name;

        // Before initialization this branch does not run, because InitializeAsync loads the list
        // itself and then restores the saved event.
        if (IsInitialized)
        {
          // Clearing UserEvent does not reset Model.UserEventId, because the UserEvent case below
          // acts only on non-null values.
          UserEvent = null;
          IsUserEventNotFound = false;
          try
          {
            await UpdateUserEventsAsync().ConfigureAwait(false);
          }
          catch (Exception)
          {
          }
        }
        break;

      case nameof(UserEvent) when UserEvent is not null:
        Model.UserEventId   = UserEvent.Id;
        Model.UserEventName = UserEvent.Name;
        break;
    }

    base.OnPropertyChanged(e);
  }

  protected override void OnModelPropertyChanged(object? sender, PropertyChangedEventArgs e)
  {
    if (e.PropertyName == nameof(Model.HotKey))
    {
      // An empty or blank key conflicts with nothing, so no other binding is changed.
      if (string.IsNullOrWhiteSpace(Model.HotKey))
        return;

      // Example: giving this binding a key that another binding already uses sets that other
      // binding's HotKey to null, so only this binding keeps the key.
      IEnumerable<HotKeyBinding> conflictKeys = HotKeysMapService.HotKeys.Where(
        keyBinding => keyBinding != Model && keyBinding.HotKey == Model.HotKey);

      foreach (HotKeyBinding hotKeyBinding in conflictKeys)
        hotKeyBinding.HotKey = null;
    }

    base.OnModelPropertyChanged(sender, e);
  }

  private async Task UpdateUserEventsAsync()
  {
    // With no server, or a server without automation, the current list is left unchanged.
    if (TargetServer?.Automation == null)
      return;

    IReadOnlyList<IAutomationUserEvent> userEvents;
    // The token cancels after two seconds. If the request throws, the list is not touched, and
    // both callers catch and ignore the exception.
    using (var tokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(2)))
      userEvents = await TargetServer.Automation.GetAllUserEventsAsync(tokenSource.Token).ConfigureAwait(true);

    // Clear followed by AddRange replaces the whole list with the selected server's events.
    UserEvents.Clear();
    UserEvents.AddRange(userEvents);
  }
}
