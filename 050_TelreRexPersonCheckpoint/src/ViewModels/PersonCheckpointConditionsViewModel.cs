/*
 * Keeps a list of person-checkpoint schedule view models in step with the settings provider's
 * condition collection. The existing conditions are copied at construction, and after that only
 * Add and Remove notifications from the provider change the list, under one lock. A lazily created
 * view sorts the list by start time. Removing asks for confirmation before calling the provider.
 * Adding a channel creates a default schedule on a matching analytics server. Closing detaches the
 * handler and unblocks the provider's settings updates.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using Catel.Data;
using Catel.MVVM;
using MahApps.Metro.Controls.Dialogs;
using static TelreRex.Client.Localization.Global;
using TelreRex.Client.SDK;
using TelreRex.UICommon;

namespace TelreRex.PersonCheckpoint.ViewModels;

public class PersonCheckpointConditionsViewModel : ViewModelBase
{
   /// <summary>
   /// Left null until SourceConditions is first read, and that read creates and caches it.
   /// </summary>
   private ListCollectionView _view;
   private readonly IPersonCheckpointSettingsProvider _personCheckpointSettingsProvider;
   private readonly IAnalyticsLinkService _analyticsLinkService;
   private readonly IViewModelFactory _viewModelFactory;
   private static IDialogCoordinator Coordinator { get; } = DialogCoordinator.Instance;
   /// <summary>
   /// Serializes the initial copy and the change handler, since both write to Settings.
   /// </summary>
   private readonly object _lock = new();
   private readonly ChangeNotificationWrapper _conditionsNotification;

   public ListCollectionView SourceConditions => _view ??= CreateView();
   public ObservableCollection<PersonCheckpointSettingViewModel> Settings { get; } = [];

   public Command RemoveSourceCommand { get; }

   public PersonCheckpointSettingViewModel? SelectedItem
   {
      get => GetValue<PersonCheckpointSettingViewModel?>(SelectedItemProperty);
      set => SetValue(SelectedItemProperty, value);
   }

   public static readonly PropertyData SelectedItemProperty = RegisterProperty<PersonCheckpointConditionsViewModel,
      PersonCheckpointSettingViewModel?>(x => x.SelectedItem);
   
   public PersonCheckpointConditionsViewModel(IViewModelFactory viewModelFactory, IPersonCheckpointSettingsProvider personCheckpointSettingsProvider, IAnalyticsLinkService analyticsLinkService)
   {
      _viewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
      _personCheckpointSettingsProvider = personCheckpointSettingsProvider ?? throw new ArgumentNullException(nameof(personCheckpointSettingsProvider));
      _analyticsLinkService = analyticsLinkService ?? throw new ArgumentNullException(nameof(analyticsLinkService));
      // The handler is subscribed before InitRules runs, so changes are followed from construction
      // on.
      _conditionsNotification = new ChangeNotificationWrapper(_personCheckpointSettingsProvider.PersonCheckpointConditions);
      _conditionsNotification.CollectionChanged += OnCollectionChanged;
      InitRules();

      // The command starts ExecuteRemoveSource and passes the running task, with a failure text,
      // to TaskWatcher.Watch.
      RemoveSourceCommand = new Command(() => TaskWatcher.Watch(ExecuteRemoveSource(), "Can't remove condition settings"));
   }

   public async Task ExecuteRemoveSource()
   {
      // The selection is read once, so a selection change during the confirmation dialog does not
      // alter what gets removed.
      var selectedItem = SelectedItem;
      if (selectedItem == null)
      {
         return;
      }

      // Formats the schedule's start and end as zero-padded hours and minutes, so a 9:00–9:30
      // range reads "09:00 - 09:30".
      string rangeReadableTime =
         $"{selectedItem.PersonCheckpointCondition.Range.Start.Hours:00}:{selectedItem.PersonCheckpointCondition.Range.Start.Minutes:00} - {selectedItem.PersonCheckpointCondition.Range.End.Hours:00}:{selectedItem.PersonCheckpointCondition.Range.End.Minutes:00}";
      var answer = await ShowConfirmDialogAsync(this, "Удаление расписания " + selectedItem.SavedName, "Текущая сессия работы расписания будет остановлена. Вы действительно хотите удалить расписание " + rangeReadableTime + "?");
      if (!answer)
      {
         return;
      }
      // Settings is not changed here; a successful removal reaches the list through the provider's
      // Remove notification.
      var result = await _personCheckpointSettingsProvider.Remove(new[] { selectedItem.PersonCheckpointCondition }, CancellationToken.None);
      if (result is AccessDeniedResponse)
      {
         await Coordinator.ShowMessageAsync(this, "Внимание!",
            "Недостаточно прав для удаления расписания", MessageDialogStyle.Affirmative,
            new MetroDialogSettings
            {
               AnimateShow = true, AnimateHide = true, ColorScheme = MetroDialogColorScheme.Theme, DefaultButtonFocus = MessageDialogResult.Affirmative,
               AffirmativeButtonText = Language.Ok
            });
      }
   }

   private static async Task<bool> ShowConfirmDialogAsync(object viewModel,string title, string message)
   {
      var res = await Coordinator.ShowMessageAsync(viewModel, title, message,
         MessageDialogStyle.AffirmativeAndNegative, new MetroDialogSettings
         {
            AnimateShow = true, AnimateHide = true, ColorScheme = MetroDialogColorScheme.Theme, DefaultButtonFocus = MessageDialogResult.Affirmative,
            AffirmativeButtonText = Language.Yes, NegativeButtonText = Language.No
         });

      // Only the affirmative button confirms; every other dialog result counts as a refusal.
      return res == MessageDialogResult.Affirmative;
   }

   public Task UpdateConditionsAsync(CancellationToken cancellationToken)
   {
      return _personCheckpointSettingsProvider.UpdateConditions(cancellationToken);
   }

   private void InitRules()
   {
      lock (_lock)
      {
         foreach (var setting in _personCheckpointSettingsProvider.PersonCheckpointConditions)
         {
            Settings.Add(CreateSettingsViewModel(setting));
         }
      }
   }

   private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
   {
      lock (_lock)
      {
         switch (e.Action)
         {
            // New provider entries get a view model through the same factory used by InitRules.
            case NotifyCollectionChangedAction.Add:
               foreach (var sourceSettings in e.NewItems.OfType<PersonCheckpointsSettings>())
               {
                  Settings.Add(CreateSettingsViewModel(sourceSettings));
               }

               break;
            // Replace, Move and Reset notifications leave Settings as it is.
            case NotifyCollectionChangedAction.Replace:
               break;
            case NotifyCollectionChangedAction.Remove:
               foreach (var removedSettings in e.OldItems.OfType<PersonCheckpointsSettings>())
               {
                  // Matching is by condition ID. ToList snapshots the matches so Settings can be
                  // changed inside the loop without breaking the enumeration.
                  foreach (var viewModel in Settings.Where(x => removedSettings.ID == x.PersonCheckpointCondition.ID).ToList())
                  {
                     if (viewModel is not null)
                     {
                        // Each view model is destroyed before it leaves the list.
                        OnDelete(viewModel);
                        Settings.Remove(viewModel);
                     }
                  }
               }

               break;
            case NotifyCollectionChangedAction.Move:
            case NotifyCollectionChangedAction.Reset:
               break;
         }
      }
   }


   private ListCollectionView CreateView()
   {
      // Live filtering is on and the sort uses each view model's Start property, so the earliest
      // schedule comes first.
      var view = new ListCollectionView(Settings)
      {
         IsLiveFiltering = true
      };
      view.SortDescriptions.Add(new SortDescription("Start", ListSortDirection.Ascending));
      view.Refresh();
      view.MoveCurrentToFirst();
      return view;
   }

   private PersonCheckpointSettingViewModel CreateSettingsViewModel(PersonCheckpointsSettings settingsModel)
   {
      return _viewModelFactory.CreateViewModel<PersonCheckpointSettingViewModel>(settingsModel);
   }

   private void OnDelete(PersonCheckpointSettingViewModel viewModel)
   {
      CatelViewModelHelper.Destroy(viewModel);
   }

   public async Task AddChannel(IServerChannel channel)
   {
      // When CanAddChannel says no, the method returns without any message; a message is shown
      // only when it says yes but finds no server.
      var canAdd = PersonCheckpointSettingViewModel.CanAddChannel(channel, _analyticsLinkService, out var server);
      if (!canAdd)
      {
         return;
      }

      if (server==null)
      {
         await Coordinator.ShowMessageAsync(this, "Внимание!",
            "Нет подходящего сервера аналитики для создания расписания", MessageDialogStyle.Affirmative,
            new MetroDialogSettings
            {
               AnimateShow = true, AnimateHide = true, ColorScheme = MetroDialogColorScheme.Theme, DefaultButtonFocus = MessageDialogResult.Affirmative,
               AffirmativeButtonText = Language.Ok
            });
         return;
      }
      // The new schedule runs 09:00 to 09:30. Casting -1 sets every bit of DaysOfWeek, so every
      // day flag is on.
      var cond = new PersonCheckpointsSettings(Guid.NewGuid().ToString("N"))
      {
         Range = new TimeRange(TimeSpan.FromHours(9),TimeSpan.FromHours(9.5)),
         DaysOfWeek = unchecked((DaysOfWeek)(-1)),
         Marker =  channel.UniqueMarker,
         Server = server
      };
      // ConfigureAwait(true) keeps the rest of the method, and the collection updates it causes,
      // on the calling context.
      var created = await _personCheckpointSettingsProvider.Create(new[] { cond }, CancellationToken.None).ConfigureAwait(true);
      // Whatever settings come back are handed to the provider, and Settings then picks them up
      // through OnCollectionChanged. The access check below runs after this.
      foreach (var setting in created.PersonCheckpointSettings)
      {
         _personCheckpointSettingsProvider.AddPersonCheckpointCondition(setting);
      }

      if (created.Status is AccessDeniedResponse)
      {
         await Coordinator.ShowMessageAsync(this, "Внимание!",
            "Недостаточно прав для создания расписания", MessageDialogStyle.Affirmative,
            new MetroDialogSettings
            {
               AnimateShow = true, AnimateHide = true, ColorScheme = MetroDialogColorScheme.Theme, DefaultButtonFocus = MessageDialogResult.Affirmative,
               AffirmativeButtonText = Language.Ok
            });
      }
   }

   /// <inheritdoc />
   protected override Task CloseAsync()
   {
      // Detaching first means provider changes after close no longer touch Settings. Settings
      // updates are then unblocked in the provider.
      _conditionsNotification.CollectionChanged -= OnCollectionChanged;
      _personCheckpointSettingsProvider.UnBlockUpdateSettings();
      return base.CloseAsync();
   }
}
