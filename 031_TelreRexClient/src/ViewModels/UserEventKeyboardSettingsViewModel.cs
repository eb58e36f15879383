/*
 * Manages the settings screen for user-event hot keys. The user-event bindings from
 * HotKeysMapService are copied into a local list, and an observable view-model collection mirrors
 * that list, creating a child view model for each added binding and destroying it when the binding
 * is removed. The add and remove commands change the service and the local list together. While
 * the screen is open, hot keys are switched off and key input comes from a provider attached to
 * the active window; CloseAsync switches hot keys back on and disposes that provider.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Catel.Data;
using Catel.MVVM;
using TelreRex.Client.Models;
using TelreRex.UICommon;
using TelreRex.UICommon.Collections;
using ModelBase = Catel.Data.ModelBase;

namespace TelreRex.Client.ViewModels;

public class UserEventKeyboardSettingsViewModel : ViewModelBase
{
  /// <summary>
  /// Rows are added and removed only by changing this list. UserEventKeyBindings follows it, so
  /// HotKeysMapService has to be updated alongside it.
  /// </summary>
  private readonly ObservableCollection<UserEventHotKeyBinding> _userEventKeyBindings;

  private IHotKeysMapService HotKeysMapService { get; }
  private IViewModelFactory ViewModelFactory { get; }
  private IHotKeysCommandsProvider HotKeysCommandsProvider { get; }

  public ICommand AddUserEventKeyBindingCommand { get; }

  public ICommand RemoveUserEventKeyBindingsCommand { get; }

  public ObservableViewModelCollection<UserEventHotKeyBindingViewModel, UserEventHotKeyBinding> UserEventKeyBindings { get; }

  public UserEventKeyboardSettingsViewModel(
    IHotKeysMapService           hotKeysMapService, IViewModelFactory viewModelFactory,
    IHotKeysCommandsProvider hotKeysCommandsProvider)
  {
    HotKeysMapService = hotKeysMapService ?? throw new ArgumentNullException(nameof(hotKeysMapService));
    ViewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
    HotKeysCommandsProvider = hotKeysCommandsProvider ?? throw new ArgumentNullException(nameof(hotKeysCommandsProvider));

    _userEventKeyBindings = new ObservableCollection<UserEventHotKeyBinding>(HotKeysMapService.HotKeys.OfType<UserEventHotKeyBinding>());
    UserEventKeyBindings = new ObservableViewModelCollection<UserEventHotKeyBindingViewModel, UserEventHotKeyBinding>(
      _userEventKeyBindings, CreateUserEventKeyBindingViewModel, DeleteUserEventKeyBindingViewModel);

    AddUserEventKeyBindingCommand = new Command(AddUserEventKeyBindingCommandExecute);
    RemoveUserEventKeyBindingsCommand =
      new Command(RemoveUserEventKeyBindingsCommandExecute, CanRemoveUserEventKeyBindingsCommandExecute);

    HotKeysCommandsProvider.IsHotKeysEnabled = false;

    // When no window is active, HotKeyInputProvider stays null.
    Window? activeWindow = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive);
    if (activeWindow != null)
      HotKeyInputProvider = new KeyboardSettingsHotKeyInputProvider(activeWindow);
  }

  public static readonly PropertyData SelectedUserEventKeyBindingProperty =
    RegisterProperty<UserEventKeyboardSettingsViewModel, UserEventHotKeyBindingViewModel>(x => x.SelectedUserEventKeyBinding);

  public UserEventHotKeyBindingViewModel SelectedUserEventKeyBinding
  {
    get => GetValue<UserEventHotKeyBindingViewModel>(SelectedUserEventKeyBindingProperty);
    set => SetValue(SelectedUserEventKeyBindingProperty, value);
  }

  public static readonly PropertyData HotKeyInputProviderProperty =
    RegisterProperty<UserEventKeyboardSettingsViewModel, IHotKeysInputProvider>(x => x.HotKeyInputProvider);

  public IHotKeysInputProvider HotKeyInputProvider { get => GetValue<IHotKeysInputProvider>(HotKeyInputProviderProperty);
    private init => SetValue(HotKeyInputProviderProperty, value); }

  protected override Task CloseAsync()
  {
    HotKeysCommandsProvider.IsHotKeysEnabled = true;

    if (HotKeyInputProvider is KeyboardSettingsHotKeyInputProvider keyboardHotKeyInputProvider)
      keyboardHotKeyInputProvider.Dispose();

    return base.CloseAsync();
  }

  private UserEventHotKeyBindingViewModel CreateUserEventKeyBindingViewModel(UserEventHotKeyBinding model)
  {
    var viewModel = ViewModelFactory.CreateViewModel<UserEventHotKeyBindingViewModel>(model, null);
    // Initialization starts without being awaited, so a row can appear before its saved server and
    // event are restored.
    viewModel.InitializeViewModelAsync();
    return viewModel;
  }

  private void DeleteUserEventKeyBindingViewModel(UserEventHotKeyBindingViewModel viewModel)
  {
    CatelViewModelHelper.Destroy(viewModel);
  }

  private void AddUserEventKeyBindingCommandExecute()
  {
    // A new binding has no server, so its view model restores nothing when it starts.
    var keyBinding = new UserEventHotKeyBinding
    {
      CommandName = HotKeys.UserEventRun
    };

    HotKeysMapService.AddHotKey(keyBinding);
    _userEventKeyBindings.Add(keyBinding);
  }

  private void RemoveUserEventKeyBindingsCommandExecute()
  {
    // The selected view model is stored first because its model is removed after the selection
    // moves. The can-execute check ensures it is not null.
    UserEventHotKeyBindingViewModel? viewModel = SelectedUserEventKeyBinding;
    // The next index is computed while the item is still in the list, and the selection moves
    // before the removal destroys the item's view model.
    int                              selectedIndexAfterRemoving = UserEventKeyBindings.GetSelectedIndexAfterRemovingItem(SelectedUserEventKeyBinding);
    SelectedUserEventKeyBinding = selectedIndexAfterRemoving >= 0 ? UserEventKeyBindings[selectedIndexAfterRemoving] : null;

    HotKeysMapService.RemoveHotKey(viewModel.Model);
    _userEventKeyBindings.Remove(viewModel.Model);
  }

  private bool CanRemoveUserEventKeyBindingsCommandExecute() => SelectedUserEventKeyBinding != null;
}
