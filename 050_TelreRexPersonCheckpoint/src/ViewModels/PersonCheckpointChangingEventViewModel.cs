/*
 * Runs the dialog for reviewing and editing the events of one person-checkpoint session. The
 * session's events are shown through a sorted collection view, and a background pass started at
 * initialization fills in missing person data. Each time the selection changes, a fresh
 * ChangePersonCheckpointViewModel editor is built for it, and its SaveChanges event is wired to a
 * handler that sends the update to the server. A shared Lifetime token is passed to the loading,
 * lookup and save calls, and it is ended when the dialog closes.
 */
using System.ComponentModel;
using System.Windows.Data;
using TelreRex.Client.SDK;
using System.Windows.Threading;
using Catel.Data;
using TelreRex.Client.ViewModels;
using System.Windows;
using TelreRex.Client.Models.Analytics;
using TelreRex.EventFeed.ViewModels;
using TelreRex.Client.Models;
using TelreRex.Client.SDK.Reports;
using TelreRex.UICommon;
using Catel.MVVM;
using Catel.Windows.Threading;
using MahApps.Metro.Controls.Dialogs;
using EventContext = TelreRex.Client.Models.Analytics.EventContext;

namespace TelreRex.PersonCheckpoint.ViewModels;

public class PersonCheckpointChangingEventViewModel : HeaderedDialogViewModel
{
   /// <summary>
   /// Wraps RefreshListView with a 100 ms delay; saving calls Invoke on it instead of refreshing
   /// the view directly.
   /// </summary>
   private readonly DelayedAction _delayedAction;

   public static readonly PropertyData SelectedEventProperty =
      RegisterProperty<PersonCheckpointChangingEventViewModel, PersonCheckpointEventViewModel>(
         x => x.SelectedEvent);

   public GridLength LeftLength
   {
      get => GetValue<GridLength>(LeftLengthProperty);
      set => SetValue(LeftLengthProperty, value);
   }

   public bool CanEdit
   {
      get => GetValue<bool>(CanEditProperty);
      set => SetValue(CanEditProperty, value);
   }
   public bool LoadPersonData
   {
      get => GetValue<bool>(LoadPersonDataProperty);
      set => SetValue(LoadPersonDataProperty, value);
   }
   public int EventImageSize
   {
      get => GetValue<int>(EventImageSizeProperty);
      set => SetValue(EventImageSizeProperty, value);
   }

   public GridLength RightLength
   {
      get => GetValue<GridLength>(RightLengthProperty);
      set => SetValue(RightLengthProperty, value);
   }

   public ChangePersonCheckpointViewModel? EditViewModel
   {
      get => GetValue<ChangePersonCheckpointViewModel>(EditViewModelProperty);
      set => SetValue(EditViewModelProperty, value);
   }

   public PersonCheckpointEventViewModel? SelectedEvent
   {
      get => GetValue<PersonCheckpointEventViewModel?>(SelectedEventProperty);
      set => SetValue(SelectedEventProperty, value);
   }

   public static readonly PropertyData EditViewModelProperty = RegisterProperty<PersonCheckpointChangingEventViewModel, ChangePersonCheckpointViewModel?>(
      x => x.EditViewModel);
   public static readonly PropertyData LeftLengthProperty = RegisterProperty<PersonCheckpointChangingEventViewModel, GridLength>(nameof(LeftLength));
   public static readonly PropertyData RightLengthProperty =
      RegisterProperty<PersonCheckpointChangingEventViewModel, GridLength>(nameof(RightLength));
   public static readonly PropertyData EventImageSizeProperty = RegisterProperty<PersonCheckpointChangingEventViewModel, int>(nameof(EventImageSize));
   public static readonly PropertyData LoadPersonDataProperty = RegisterProperty<PersonCheckpointChangingEventViewModel, bool>(nameof(LoadPersonData));
   public static readonly PropertyData CanEditProperty =
      RegisterProperty<PersonCheckpointChangingEventViewModel, bool>(nameof(CanEdit), false);
   public ICollectionView EventsListView { get; }
   /// <summary>
   /// Its token goes to the background loading, the selection lookups and the save request, and
   /// CloseAsync disposes it.
   /// </summary>
   private readonly Lifetime _lifeTime = new();

   public PersonCheckpointSessionViewModel SessionViewModel { get; }
   private IAnalyticsEventsFactory EventsFactory { get; }
   private IFaceRecognitionService FaceRecognitionService { get; }
   private IPersonsDictionaryService PersonsDictionary { get; }
   private IViewModelFactory ViewModelFactory { get; }
   public IPersonCheckpointEventsService PersonCheckpointEventsService { get; }
   /// <summary>
   /// Captured at construction, so RefreshListView and the refresh after loading marshal to the
   /// constructing thread's dispatcher.
   /// </summary>
   private Dispatcher Dispatcher { get; } = Dispatcher.CurrentDispatcher;


   public PersonCheckpointChangingEventViewModel(PersonCheckpointSessionViewModel model,
      IAnalyticsEventsFactory eventsFactory, IFaceRecognitionService faceRecognitionService, IPersonsDictionaryService personsDictionary,
      IViewModelFactory viewModelFactory, IPersonCheckpointEventsService personCheckpointEventsService)
   {
      SessionViewModel = model ?? throw new ArgumentNullException(nameof(model));
      EventsFactory = eventsFactory ?? throw new ArgumentNullException(nameof(eventsFactory));
      FaceRecognitionService = faceRecognitionService ?? throw new ArgumentNullException(nameof(faceRecognitionService));
      PersonsDictionary = personsDictionary ?? throw new ArgumentNullException(nameof(personsDictionary));
      ViewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
      PersonCheckpointEventsService =
         personCheckpointEventsService ?? throw new ArgumentNullException(nameof(personCheckpointEventsService));

      // The view sits on top of SessionViewModel.Events, so items added there show up without
      // being copied.
      EventsListView = new CollectionViewSource
      {
         Source = SessionViewModel.Events
      }.View;
      // Sort keys are property names resolved at run time on each event: by Priority first, and by
      // PersonDataReadable within equal priorities.
      EventsListView.SortDescriptions.Add(new SortDescription("Priority", ListSortDirection.Ascending));
      EventsListView.SortDescriptions.Add(new SortDescription("PersonDataReadable", ListSortDirection.Ascending));
      _delayedAction = new DelayedAction(RefreshListView, TimeSpan.FromMilliseconds(100));
   }

   private void RefreshListView()
   {
      // Refresh reapplies the sort after event data has changed, and MoveCurrentToFirst then makes
      // the top row current.
      Dispatcher.BeginInvokeIfRequired(() =>
      {
         EventsListView?.Refresh();
         EventsListView?.MoveCurrentToFirst();
      });
   }

   /// <inheritdoc />
   protected override async void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
   {
      try
      {
         base.OnPropertyChanged(e);
         // Only a change of SelectedEvent rebuilds the editor; all other properties just pass
         // through to the base.
         if (e.PropertyName == nameof(SelectedEvent))
         {
            if (EditViewModel != null)
            {
               // Unsubscribing before Destroy means a save raised by the old editor can no longer
               // reach SelectedEventOnSave.
               EditViewModel.SaveChanges -= SelectedEventOnSave;
               CatelViewModelHelper.Destroy(EditViewModel);
               EditViewModel = null;
            }

            if (SelectedEvent != null)
            {
               // Held in a local so that results fetched after the awaits land on the event
               // selected at this point, even if the selection moves on meanwhile.
               var selected = SelectedEvent;
               EditViewModel = ViewModelFactory.CreateViewModel<ChangePersonCheckpointViewModel>(SelectedEvent);
               // An event whose reason is NN has that reason cleared in the editor unless CanEdit
               // is set.
               if (SelectedEvent.ReasonsAbsence == ReasonsAbsence.NN && !CanEdit)
               {
                  EditViewModel.SetReasonNull();
               }

               EditViewModel.SaveChanges += SelectedEventOnSave;
               
               // An event with a trace id gets its face view model from the recognition service,
               // and one without gets person data from the dictionary.
               if (!string.IsNullOrEmpty(selected.TraceId))
               {
                  var service = FaceRecognitionService.TryGetRecognition(SessionViewModel.OriginalSource);
                  if (service != null)
                  {
                     // Asks for just this trace id, then keeps the appearance whose ID matches; if
                     // none matches, FaceDetectedViewModel stays unchanged.
                     var req = new GetEventsRequest(new[] { selected.TraceId }, true);
                     var trace = (await service.GetPersonsPartAsync(req, _lifeTime.Token)
                        .ConfigureAwait(false)).Appearances.FirstOrDefault(x => x.ID == selected.TraceId);
                     if (trace != null)
                     {
                        // Because of ConfigureAwait(false), this assignment and SetPerson below
                        // may run on a pool thread rather than on the UI thread.
                        selected.FaceDetectedViewModel = await CreateEventViewModelAsync(trace, _lifeTime.Token).ConfigureAwait(false);
                     }   
                  }
               }
               else
               {
                  var personInfo = await PersonsDictionary.GetPersonDataAsync(selected.PersonId, SessionViewModel.OriginalSource, true).ConfigureAwait(false);
                  selected.SetPerson(personInfo);
               }
            }
         }
      }
      catch (Exception ex)
      {
      }
   }

   /// <summary>
   /// Sends the edited description and reason to the server and applies them to the local event
   /// only when the update succeeds; otherwise the user is told that nothing was saved.
   /// </summary>
   private async void SelectedEventOnSave(object? sender, EventArgs e)
   {
      try
      {
         if (SelectedEvent != null)
         {
            // The source and the editor are read before the await, so the request and the local
            // update use the same editor even if the selection changes.
            var source = SessionViewModel.OriginalSource;
            var editor = EditViewModel;
            var request = new UpdatePersonCheckpointEventRequest(SessionViewModel.ID, SelectedEvent.ID)
            {
               Description = editor.Description!,
               ReasonsAbsence = editor.Reason.Reason,
               LastDateChange = DateTime.Now,
            };
            // The same Description, reason and timestamp sent in the request are applied locally,
            // so the local event matches what the server accepted.
            var success = await PersonCheckpointEventsService.UpdateEvent(source, request, _lifeTime.Token);
            if (success)
            {
               var eventToEdit = editor.EventToEdit;
               eventToEdit.ProcessManual(request.Description, request.ReasonsAbsence, request.LastDateChange);
               _delayedAction.Invoke();
            }
            else
            {
               // A false result is turned into an exception so that it reaches the same catch, and
               // the same message, as a failed call.
               throw new Exception();
            }
         }
      }
      catch (Exception ex)
      {
         // A save cut short by closing the dialog is not reported.
         if (!_lifeTime.Token.IsCancellationRequested)
         {
            await DialogCoordinator.Instance.ShowMessageAsync(this, "Внимание!", "Не удалось сохранить изменения события");
         }
      }
   }

   /// <inheritdoc />
   protected override Task InitializeAsync()
   {
      // The loading task is started and not awaited, so InitializeAsync returns at once while
      // person data loads in the background.
      Task.Run(async () =>
      {
         LoadPersonData = true;
         // Person data is only prefetched when the session's source has a recognition service;
         // otherwise the loop is skipped and only the refresh runs.
         if (FaceRecognitionService.TryGetRecognition(SessionViewModel.OriginalSource) != null)
         {
            foreach (var modelEvent in SessionViewModel.Events)
            {
               // Cancellation is checked before each fetch and again after it, so a closed dialog
               // stops the loop and no later event is updated.
               if (_lifeTime.Token.IsCancellationRequested)
               {
                  return;
               }

               {
                  // Events that already hold PersonData are skipped; these fetches pass false
                  // where a selection-time fetch passes true.
                  if (modelEvent.PersonData == null)
                  {
                     var personInfo = await PersonsDictionary.GetPersonDataAsync(modelEvent.PersonId, SessionViewModel.OriginalSource, false);
                     if (_lifeTime.Token.IsCancellationRequested)
                     {
                        return;
                     }
                     modelEvent.SetPerson(personInfo);
                  }
               }
            }
         }

         // On cancellation the task returns before this refresh, and LoadPersonData is then not
         // reset.
         await Dispatcher.BeginInvokeIfRequired((CancellationToken token) =>
         {
            if (token.IsCancellationRequested)
            {
               return;
            }

            EventsListView?.Refresh();
            EventsListView?.MoveCurrentToFirst();

         }, _lifeTime.Token);
         LoadPersonData = false;
      }, _lifeTime.Token);

      return base.InitializeAsync();
   }

   /// <summary>
   /// Face view models for selected events are always built with the ArchiveRestrict context and a
   /// true final flag.
   /// </summary>
   private Task<FaceDetectedEventViewModel?> CreateEventViewModelAsync(ObjectAppearance objectAppearance,
      CancellationToken cancellationToken)
   {
      return EventsFactory.CreateFaceEventAsync(objectAppearance, EventContext.ArchiveRestrict, cancellationToken, true);
   }

   protected override Task CloseAsync()
   {
      // Ends the lifetime first, so pending loads, lookups and saves see their token cancelled
      // before the base close runs.
      _lifeTime.Dispose();
      return base.CloseAsync();
   }
}
