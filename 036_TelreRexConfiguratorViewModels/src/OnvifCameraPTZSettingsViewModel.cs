/*
 * A Catel view model for a camera channel's PTZ page. It loads presets, the camera's preset limit
 * and preset tours over ONVIF, offers commands to create and remove tours and to save, go to,
 * rename and remove presets, and hosts a video player plus a controls or settings child view model
 * that can be swapped. Every camera call goes through DoAsyncOperation, which links the shared
 * _lifetime token with an eight second timeout and turns failures into a player message or the SDK
 * error properties. InitializeAsync creates _lifetime and the PTZ session, Stop cancels and
 * disposes them, and the descriptor's Restarted event runs InitializeAsync again. Changes to
 * SelectedTour, ServerActiveTour and IsActive trigger side effects in OnPropertyChanged unless the
 * ignore counter is raised.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Catel;
using Catel.Data;
using Catel.MVVM;
using GongSolutions.Wpf.DragDrop;
using TelreRex.Configurator.SDK;
using static TelreRex.Configurator.SDK.Localization;
using TelreRex.Configurator.SDK.Models.Channels;
using TelreRex.Configurator.SDK.Models.Channels.Settings;
using TelreRex.Configurator.SDK.Options;
using TelreRex.Configurator.SDK.Services;
using TelreRex.Configurator.Services;
using TelreRex.ConfiguratorCore.Services;
using TelreRex.Settings.Onvif;
using TelreRex.UICommon;
using Onvif.Services;

using ICommand = System.Windows.Input.ICommand;

namespace TelreRex.Configurator.ViewModels
{
    public class OnvifCameraPTZSettingsViewModel : ViewModelBase, IDragSource, IPtzViewChooser
    {
        /// <summary>
        /// Catel registered properties; every change to them passes through the OnPropertyChanged
        /// override below, where some of them trigger further work.
        /// </summary>
        public static readonly PropertyData ChannelProperty =
            RegisterProperty<OnvifCameraPTZSettingsViewModel, VideoChannel>(x => x.Channel);
        
        /// <summary>
        /// The tour whose token is stored as the channel's active tour; assigning it outside an
        /// ignore monitor writes the token back to the server.
        /// </summary>
        public static readonly PropertyData ServerActiveTourProperty =
            RegisterProperty<OnvifCameraPTZSettingsViewModel, OnvifCameraPresetTourSettings>(x => x.ServerActiveTour);
        
        public static readonly PropertyData SelectedTourProperty =
            RegisterProperty<OnvifCameraPTZSettingsViewModel, OnvifCameraPresetTourSettings>(x => x.SelectedTour);
        
        public static readonly PropertyData SelectedTourViewModelProperty =
            RegisterProperty<OnvifCameraPTZSettingsViewModel, OnvifCameraPresetTourViewModel>(x => x.SelectedTourViewModel);
        
        public static readonly PropertyData ToursProperty =
            RegisterProperty<OnvifCameraPTZSettingsViewModel, ObservableCollection<OnvifCameraPresetTourSettings>>(x => x.Tours);
        
        
        public static readonly PropertyData SelectedPositionProperty =
            RegisterProperty<OnvifCameraPTZSettingsViewModel, PTZPreset>(x => x.SelectedPosition);
        
        public static readonly PropertyData PositionsProperty =
            RegisterProperty<OnvifCameraPTZSettingsViewModel, ObservableCollection<PTZPreset>>(x => x.Positions);
        
        /// <summary>
        /// Stays 0 until the load reads the camera limit, so the NewPositionCommand predicate
        /// (Count &lt; MaxPositions) is false until then.
        /// </summary>
        public static readonly PropertyData MaxPositionsProperty =
            RegisterProperty<OnvifCameraPTZSettingsViewModel, int>(x => x.MaxPositions);
        
        
        public static readonly PropertyData IsLoadInProgressProperty =
            RegisterProperty<OnvifCameraPTZSettingsViewModel, bool>(x => x.IsLoadInProgress);
        
        public static readonly PropertyData IsToursSaveInProgressProperty =
            RegisterProperty<OnvifCameraPTZSettingsViewModel, bool>(x => x.IsToursSaveInProgress);
        
        public static readonly PropertyData IsPositionsSaveInProgressProperty =
            RegisterProperty<OnvifCameraPTZSettingsViewModel, bool>(x => x.IsPositionsSaveInProgress);
        
        public static readonly PropertyData HasUnsavedChangesProperty =
            RegisterProperty<OnvifCameraPTZSettingsViewModel, bool>(x => x.HasUnsavedChanges);
        
        public static readonly PropertyData CurrentViewModelProperty =
            RegisterProperty<OnvifCameraPTZSettingsViewModel, ViewModelBase>(x => x.CurrentPtzViewModel);
        
        public static readonly PropertyData IsActiveProperty =
            RegisterProperty<OnvifCameraPTZSettingsViewModel, bool>(x => x.IsActive);
        
        public static readonly PropertyData HasSdkErrorProperty =
            RegisterProperty<OnvifCameraPTZSettingsViewModel, bool>(x => x.HasSdkError);
        
        public static readonly PropertyData SdkErrorMessageProperty =
            RegisterProperty<OnvifCameraPTZSettingsViewModel, string>(x => x.SdkErrorMessage);
        
        public static readonly PropertyData IsTourSupportedProperty =
            RegisterProperty<OnvifCameraPTZSettingsViewModel, bool>(x => x.IsTourSupported);
        
        public static readonly PropertyData VideoPlayerViewModelProperty =
            RegisterProperty<OnvifCameraPTZSettingsViewModel, VideoPlayerViewModel>(x => x.VideoPlayerViewModel);

        /// <summary>
        /// The session is acquired in InitializeAsync and disposed in Stop.
        /// </summary>
        private readonly PTZSettingsDescriptor _settingsDescriptor;
        private readonly IViewModelFactory _viewModelFactory;
        private readonly IDialogService _dialogService;
        private readonly ITraceSystem _traceSystem;
        private OnvifPTZSession _ptzSession;
        /// <summary>
        /// Non-null only while a name dialog is open, so Stop can cancel that dialog.
        /// </summary>
        private CancellationTokenSource _dialogSession;
        /// <summary>
        /// Created in InitializeAsync and cancelled, disposed and set to null in Stop; null means
        /// stopped, and the dialog commands then return at once.
        /// </summary>
        protected CancellationTokenSource _lifetime;
        /// <summary>
        /// A value above zero makes OnPropertyChanged skip its side effects; it is raised and
        /// lowered only through CreateIgnorePropertyChangedMonitor.
        /// </summary>
        private int _ignorePropertyChangedCounter;

        /// <summary>
        /// Marked as a Catel model with IEditableObject support off, so the view model does not
        /// begin or cancel edits on the channel.
        /// </summary>
        [Model(SupportIEditableObject = false)]
        public VideoChannel Channel
        {
            get { return GetValue<VideoChannel>(ChannelProperty); }
            private set { SetValue(ChannelProperty, value); }
        }

        public OnvifCameraPresetTourSettings ServerActiveTour
        {
            get { return GetValue<OnvifCameraPresetTourSettings>(ServerActiveTourProperty); }
            set { SetValue(ServerActiveTourProperty, value); }
        }

        public OnvifCameraPresetTourSettings SelectedTour
        {
            get { return GetValue<OnvifCameraPresetTourSettings>(SelectedTourProperty); }
            set { SetValue(SelectedTourProperty, value); }
        }

        public OnvifCameraPresetTourViewModel SelectedTourViewModel
        {
            get { return GetValue<OnvifCameraPresetTourViewModel>(SelectedTourViewModelProperty);}
            private set { SetValue(SelectedTourViewModelProperty, value); }
        }

        public ObservableCollection<OnvifCameraPresetTourSettings> Tours
        {
            get { return GetValue<ObservableCollection<OnvifCameraPresetTourSettings>>(ToursProperty); }
            private set { SetValue(ToursProperty, value); }
        }
        
        
        public PTZPreset SelectedPosition
        {
            get { return GetValue<PTZPreset>(SelectedPositionProperty); }
            set { SetValue(SelectedPositionProperty, value); }
        }

        public ObservableCollection<PTZPreset> Positions
        {
            get { return GetValue<ObservableCollection<PTZPreset>>(PositionsProperty); }
            private set { SetValue(PositionsProperty, value); }
        }

        public int MaxPositions
        {
            get { return GetValue<int>(MaxPositionsProperty); }
            private set { SetValue(MaxPositionsProperty, value); }
        }


        public bool IsLoadInProgress
        {
            get { return GetValue<bool>(IsLoadInProgressProperty); }
            private set { SetValue(IsLoadInProgressProperty, value); }
        }

        public bool IsToursSaveInProgress
        {
            get { return GetValue<bool>(IsToursSaveInProgressProperty); }
            private set { SetValue(IsToursSaveInProgressProperty, value); }
        }

        public bool IsPositionsSaveInProgress
        {
            get { return GetValue<bool>(IsPositionsSaveInProgressProperty); }
            private set { SetValue(IsPositionsSaveInProgressProperty, value); }
        }

        public bool HasUnsavedChanges
        {
            get { return GetValue<bool>(HasUnsavedChangesProperty); }
            private set { SetValue(HasUnsavedChangesProperty, value); }
        }

        public ViewModelBase CurrentPtzViewModel
        {
            get { return GetValue<ViewModelBase>(CurrentViewModelProperty); }
            private set { SetValue(CurrentViewModelProperty, value); }
        }

        /// <summary>
        /// Set from the view; a change to true refreshes the presets shown by the controls child
        /// view model.
        /// </summary>
        public bool IsActive
        {
            private get { return GetValue<bool>(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }

        public bool HasSdkError
        {
            get { return GetValue<bool>(HasSdkErrorProperty); }
            private set { SetValue(HasSdkErrorProperty, value); }
        }

        public string SdkErrorMessage
        {
            get { return GetValue<string>(SdkErrorMessageProperty); }
            private set { SetValue(SdkErrorMessageProperty, value); }
        }

        public bool IsTourSupported
        {
            get { return GetValue<bool>(IsTourSupportedProperty); }
            private set { SetValue(IsTourSupportedProperty, value); }
        }

        public VideoPlayerViewModel VideoPlayerViewModel
        {
            get { return GetValue<VideoPlayerViewModel>(VideoPlayerViewModelProperty); }
            private set { SetValue(VideoPlayerViewModelProperty, value); }
        }

        public Command NewTourCommand { get; }
        public Command<OnvifCameraPresetTourSettings> RemoveTourCommand { get; }
        public Command NewPositionCommand { get; }
        public Command<PTZPreset> GoToPositionCommand { get; }
        public Command<PTZPreset> ModifyPositionCommand { get; }
        public Command<PTZPreset> RemovePositionCommand { get; }

        /// <summary>
        /// Dialog host ids passed to the dialog service; the positions id hosts the preset name
        /// dialogs.
        /// </summary>
        public string ToursDialogHostId { get { return "ToursDialogHostId"; } }
        
        public string PositionsDialogHostId { get { return "PositionsDialogHostId"; } }

        /// <summary>
        /// Leaves IsLoadInProgress true until the initial load completes, builds the commands,
        /// subscribes to the descriptor events that CloseAsync later removes, and creates the
        /// player with this instance as its PTZ view chooser.
        /// </summary>
        public OnvifCameraPTZSettingsViewModel(
            PTZSettingsDescriptor settingsDescriptor,
            IViewModelFactory viewModelFactory,
            IDialogService dialogService,
            ITraceSystem traceSystem)
        {
            Channel = settingsDescriptor.Channel;
            _settingsDescriptor = settingsDescriptor ?? throw new ArgumentNullException(nameof(settingsDescriptor));
            _viewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
            _dialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));
            _traceSystem = traceSystem;
            IsLoadInProgress = true;
            HasSdkError = false;
            IsTourSupported = true;

            // Tours is null before the load and after Stop, so adding a tour is possible only
            // while tours are loaded.
            NewTourCommand = new Command(NewTourCommandExecute, 
                () => Tours != null);
            RemoveTourCommand = new Command<OnvifCameraPresetTourSettings>(RemoveTourCommandExecute, 
                tour => tour != null);
            // With MaxPositions 5 and five presets, 5 < 5 is false and the command is disabled;
            // the predicate is re-queried after the load and after each added preset.
            NewPositionCommand = new Command(NewPositionCommandExecute,
                () => (Positions != null) && (Positions.Count < MaxPositions));
            GoToPositionCommand = new Command<PTZPreset>(GoToPositionCommandExecute);
            ModifyPositionCommand = new Command<PTZPreset>(ModifyPositionCommandExecute);
            RemovePositionCommand = new Command<PTZPreset>(RemovePositionCommandExecute);

            _settingsDescriptor.Restarted += DescriptorOnRestarted;
            _settingsDescriptor.Stopped += DescriptorOnStopped;

            VideoPlayerViewModel = viewModelFactory.CreateViewModel<VideoPlayerViewModel>(Channel);
            VideoPlayerViewModel.ShowPlaybackControl = true;
            VideoPlayerViewModel.IsAudioPlaying = false;
            VideoPlayerViewModel.PtzViewChooser = this;
        }
        
        
        /// <summary>
        /// Runs two DoAsyncOperation calls, each with its own timeout: the first sets up the PTZ
        /// session and controls only for a PTZ channel, the second loads presets, the limit and
        /// tours whatever the first did.
        /// </summary>
        protected override async Task InitializeAsync()
        {
            // Created before either operation, because DoAsyncOperation links its token to this
            // source.
            _lifetime = new CancellationTokenSource();
            await DoAsyncOperation(
                async cancellationToken =>
                {
                    if (!Channel.IsPtz)
                    {
                        return;
                    }
                    
                    _ptzSession = Channel.AcquireOnvifPTZSession(_traceSystem.Trace);
                    await _ptzSession.CheckInited(cancellationToken);
                    
                    // Null when the session did not finish initialising, in which case no controls
                    // are shown.
                    CurrentPtzViewModel = CreateControlsVm();
                },
                Localization.OnvifCameraError,
                () => { });

            await DoAsyncOperation(
                async cancellationToken =>
                {
                    IsLoadInProgress = true;

                    // One connection settings object serves all three camera calls and is disposed
                    // when the lambda ends.
                    using var onvifConnectionSettings = Channel.CreateOnvifConnectionSettings();
                    var positions = 
                        await Channel.AcquirePresetsAsync(onvifConnectionSettings, _traceSystem.Trace, cancellationToken);
                    Positions = new ObservableCollection<PTZPreset>(positions);

                    var ptzConfigOnCamera = await Channel.AcquirePtzConfigOnCameraAsync(onvifConnectionSettings, _traceSystem.Trace, cancellationToken);
                    MaxPositions = ptzConfigOnCamera.MaximumNumberOfPresets;
                    // MaxPositions changed after the command was built, so its can-execute state
                    // is raised again.
                    NewPositionCommand.RaiseCanExecuteChanged();

                    var tours = await Channel.AcquirePTZToursSettingsAsync(
                        onvifConnectionSettings, _traceSystem.Trace, cancellationToken);
                    Tours = new ObservableCollection<OnvifCameraPresetTourSettings>(tours);
                    // Positions is already set, so the tour view model that OnPropertyChanged
                    // builds for this selection receives the loaded preset list.
                    SelectedTour = Tours.FirstOrDefault();

                    // Under the monitor, so showing the active tour read from the channel does not
                    // save the same token straight back; no matching token gives null.
                    using (CreateIgnorePropertyChangedMonitor())
                    {
                        ServerActiveTour = Tours.FirstOrDefault(tour => tour.Token == Channel.ActiveTourToken);
                    }
                },
                Localization.GetSettingError,
                () => { IsLoadInProgress = false; }
            );

            // Tells Catel to validate at once rather than waiting for the first save.
            DeferValidationUntilFirstSaveCall = false;
        }

        /// <summary>
        /// Unsubscribes first so a later Stopped or Restarted event cannot act on a closed view
        /// model, then stops everything and destroys the current child view model.
        /// </summary>
        protected override Task CloseAsync()
        {
            _settingsDescriptor.Restarted -= DescriptorOnRestarted;
            _settingsDescriptor.Stopped -= DescriptorOnStopped;
            Stop();

            if (CurrentPtzViewModel != null)
            {
                CloseViewModel(CurrentPtzViewModel);
                CurrentPtzViewModel = null;
            }
            return OnClosingAsync();
        }

        /// <summary>
        /// Shuts down in order: stops the controls, marks loading, disposes the session, cancels
        /// any open dialog, stops the player, then cancels the shared token and releases the tours.
        /// </summary>
        private void Stop()
        {
            if (CurrentPtzViewModel is OnvifPtzControlsViewModel viewModel)
            {
                viewModel.Stop();
                viewModel.IsExpanded = false;
            }
            
            IsLoadInProgress = true;
            _ptzSession?.Dispose();
            _dialogSession?.Cancel();
            VideoPlayerViewModel.StopPlayer();
            // Cleared outside the monitor so OnPropertyChanged closes the current tour view model
            // and sets it to null.
            SelectedTour = null;
            
            // Cancelling aborts any DoAsyncOperation in flight; once null, later operations get a
            // cancelled token and the dialog commands return early.
            _lifetime?.Cancel();
            _lifetime?.Dispose();
            _lifetime = null;

            // Tours are disposed and cleared under the monitor, so none of these changes run side
            // effects; a null Tours makes the NewTourCommand predicate false.
            using (CreateIgnorePropertyChangedMonitor())
            {
                if (Tours != null)
                {
                    foreach (var t in Tours)
                    {
                        t.Dispose();
                    }
                    Tours = null;
                }
            }
        }

        /// <summary>
        /// The token raises the counter when created and lowers it when disposed, so monitors nest:
        /// two nested ones take it to 2 and back to 0.
        /// </summary>
        private IDisposable CreateIgnorePropertyChangedMonitor()
        {
            return new DisposableToken(
                this,
                token => Interlocked.Increment(ref _ignorePropertyChangedCounter),
                token => Interlocked.Decrement(ref _ignorePropertyChangedCounter)
            );
        }

        /// <summary>
        /// async void, so callers do not wait. The base notification always runs, straight away
        /// when ignored and otherwise after the switch; for ServerActiveTour that means after the
        /// save finishes or fails.
        /// </summary>
        protected override async void OnPropertyChanged(AdvancedPropertyChangedEventArgs args)
        {
            if (_ignorePropertyChangedCounter > 0)
            {
                base.OnPropertyChanged(args);
                return;
            }
            
            switch (args.PropertyName)
            {
                // The previous tour view model is closed without being awaited, with failures sent
                // to TaskWatcher; the new one shares Positions and the player's message queue.
                case nameof(SelectedTour):
                    if (SelectedTourViewModel != null)
                    {
                        TaskWatcher.Watch(SelectedTourViewModel.CancelAndCloseViewModelAsync(), "SelectedTourViewModel.CloseAsync() failed");
                    }
                    if (args.NewValue is OnvifCameraPresetTourSettings tour)
                    {
                        SelectedTourViewModel = _viewModelFactory.CreateViewModel<OnvifCameraPresetTourViewModel>(
                            new OnvifCameraPresetTourViewModel.ConstructorArgs(
                                tour, Positions, VideoPlayerViewModel.MessageQueue));
                    }
                    else
                    {
                        SelectedTourViewModel = null;
                    }
                    break;
                
                case nameof(ServerActiveTour):
                    // A null active tour saves an empty token.
                    await DoAsyncOperation(
                        ct => Channel.SaveActiveTourToken(ServerActiveTour?.Token ?? string.Empty, _traceSystem.Trace, ct, false),
                        Localization.SetSettingError,
                        () => { });
                    break;
                
                case nameof(IsActive):
                    // Only the controls child view model refreshes, and only when IsActive turns
                    // true.
                    if (CurrentPtzViewModel is OnvifPtzControlsViewModel viewModel && IsActive)
                    {
                        viewModel.UpdatePrepositions();
                    }
                    break;
            }
            
            base.OnPropertyChanged(args);
        }
        
        
        /// <summary>
        /// Gives each camera call an eight second limit combined with _lifetime, and never lets an
        /// exception reach the caller. A cancellation, whether from the timeout, from Stop or from
        /// an already cancelled token, becomes a player message; other errors set the SDK error
        /// properties as "errorMessage: exception message". The finally action runs in every case
        /// and is where callers reset their progress flags. The method is also handed to the
        /// controls child view model as its operation runner.
        /// </summary>
        private async Task DoAsyncOperation(Func<CancellationToken, Task> action, string errorMessage, Action finallyAction)
        {
            using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(8));
            // Stop sets _lifetime to null, so a command run after a stop and before
            // InitializeAsync runs again gets an already cancelled token.
            using var combined = CancellationTokenSource.CreateLinkedTokenSource(_lifetime?.Token ?? new CancellationToken(true), timeout.Token);
            try
            {
                await action(combined.Token);
            }
            catch (OperationCanceledException)
            {
                // A cancellation leaves HasSdkError unchanged; it only queues a message.
                VideoPlayerViewModel.MessageQueue.Enqueue($"{errorMessage}: {Localization.OnvifAnswerTimeoutError}");
            }
            catch (OnvifCameraNotSupportedException e)
            {
                // A not-supported error also marks tours as unsupported.
                IsTourSupported = false;
                HasSdkError = true;
                SdkErrorMessage = $"{errorMessage}: {e.Message}";
            }
            catch (Exception e)
            {
                HasSdkError = true;
                SdkErrorMessage = $"{errorMessage}: {e.Message}";
            }
            finally
            {
                finallyAction();
            }
        }

        /// <summary>
        /// The camera creates the tour, which is then added and selected (building its view model);
        /// when no tour is active yet, the new one becomes active, and OnPropertyChanged saves its
        /// token.
        /// </summary>
        private async void NewTourCommandExecute()
        {
            await DoAsyncOperation(
                async cancellationToken =>
                {
                    IsToursSaveInProgress = true;

                    using var onvifConnectionSettings = Channel.CreateOnvifConnectionSettings();
                    var tour =
                        await Channel.CreateNewTourAsync(onvifConnectionSettings, _traceSystem.Trace, cancellationToken);
                    Tours.Add(tour);
                    SelectedTour = tour;

                    if (ServerActiveTour == null)
                    {
                        ServerActiveTour = tour;
                    }
                },
                Localization.GetSettingError,
                () => { IsToursSaveInProgress = false; });
        }

        /// <summary>
        /// The tour is removed on the camera first, so the local list and selection change only if
        /// that call succeeds; the selection then moves to the first remaining tour, or null if
        /// none are left.
        /// </summary>
        private async void RemoveTourCommandExecute(OnvifCameraPresetTourSettings tour)
        {
            if (tour == null)
                return;

            await DoAsyncOperation(
                async cancellationToken =>
                {
                    IsToursSaveInProgress = true;
                    await tour.RemoveAsync(_traceSystem.Trace, cancellationToken);

                    // The active tour is reassigned before the removal, so the tour being removed
                    // is skipped when picking the next one; the selection below is taken after the
                    // removal.
                    if (ServerActiveTour == tour)
                    {
                        ServerActiveTour = Tours.FirstOrDefault(t => t != tour);
                    }
                    
                    Tours.Remove(tour);
                    SelectedTour = Tours.FirstOrDefault();
                },
                Localization.GetSettingError,
                () => { IsToursSaveInProgress = false; });
        }

        
        /// <summary>
        /// Returns while stopped; the name dialog closes when either Stop cancels _dialogSession or
        /// _lifetime is cancelled, and an empty or null result aborts. The camera's current
        /// position is saved under a null token, and the token the camera returns identifies the
        /// new local preset.
        /// </summary>
        private async void NewPositionCommandExecute()
        {
            if (_lifetime is null)
                return;
            var viewModel = _viewModelFactory.CreateViewModel<AskNameDialogViewModel>();
            string name;
            using (_dialogSession = new CancellationTokenSource())
            {
                using var combined =
                    CancellationTokenSource.CreateLinkedTokenSource(_lifetime.Token, _dialogSession.Token);
                name = (string) await _dialogService.ShowDialogAsync(viewModel, PositionsDialogHostId, combined.Token);
            }
            // Cleared after the using block disposed it, so Stop will not call Cancel on a
            // disposed source.
            _dialogSession = null;

            if (string.IsNullOrEmpty(name))
            {
                return;
            }

            await DoAsyncOperation(
                async cancellationToken =>
                {
                    IsPositionsSaveInProgress = true;
                    
                    using var onvifConnectionSettings = Channel.CreateOnvifConnectionSettings();
                    var token = await Channel.SaveCurrentDevicePositionAsPresetAsync(name, null, onvifConnectionSettings,
                        _traceSystem.Trace, cancellationToken);
                    Positions.Add(new PTZPreset {Name = name, token = token});
                    NewPositionCommand.RaiseCanExecuteChanged();
                },
                Localization.GetSettingError,
                () => { IsPositionsSaveInProgress = false; });
        }

        /// <summary>
        /// Reuses the positions progress flag as the busy indicator while the camera moves.
        /// </summary>
        private async void GoToPositionCommandExecute(PTZPreset preset)
        {
            await DoAsyncOperation(
                async cancellationToken =>
                {
                    IsPositionsSaveInProgress = true;
                    
                    using var onvifConnectionSettings = Channel.CreateOnvifConnectionSettings();
                    await Channel.GoToPresetsAsync(
                        preset,
                        onvifConnectionSettings,
                        _traceSystem.Trace,
                        cancellationToken);
                },
                Localization.GetSettingError,
                () => { IsPositionsSaveInProgress = false; });
        }
        
        
        /// <summary>
        /// The dialog opens with the current name; on confirmation the camera's current position
        /// overwrites the preset under its existing token along with the new name.
        /// </summary>
        private async void ModifyPositionCommandExecute(PTZPreset preset)
        {
            if (_lifetime is null)
                return;
            var viewModel = _viewModelFactory.CreateViewModel<AskNameDialogViewModel>();
            viewModel.Name = preset?.Name;
            string name;
            using (_dialogSession = new CancellationTokenSource())
            {
                using var combined =
                    CancellationTokenSource.CreateLinkedTokenSource(_lifetime.Token, _dialogSession.Token);
                name = (string) await _dialogService.ShowDialogAsync(viewModel, PositionsDialogHostId, combined.Token);
            }
            _dialogSession = null;

            if (string.IsNullOrEmpty(name))
            {
                return;
            }
            
            await DoAsyncOperation(
                async cancellationToken =>
                {
                    IsPositionsSaveInProgress = true;

                    using var onvifConnectionSettings = Channel.CreateOnvifConnectionSettings();
                    await Channel.SaveCurrentDevicePositionAsPresetAsync(name, preset.token, onvifConnectionSettings,
                        _traceSystem.Trace, cancellationToken);
                    preset.Name = name;

                    // Removing and reinserting at the same index raises collection change events,
                    // so bound lists show the new name; a preset not in the list is left out of
                    // it.
                    var i = Positions.IndexOf(preset);
                    if (i >= 0)
                    {
                        Positions.RemoveAt(i);
                        Positions.Insert(i, preset);
                    }
                },
                Localization.GetSettingError,
                () => { IsPositionsSaveInProgress = false; });
        }

        /// <summary>
        /// The preset is removed on the camera first, and from the local list only if that call
        /// succeeds.
        /// </summary>
        private async void RemovePositionCommandExecute(PTZPreset preset)
        {
            await DoAsyncOperation(
                async cancellationToken =>
                {
                    IsPositionsSaveInProgress = true;
                    
                    using var onvifConnectionSettings = Channel.CreateOnvifConnectionSettings();
                    await Channel.RemovePresetsAsync(preset,
                        onvifConnectionSettings, _traceSystem.Trace, cancellationToken);
                    Positions.Remove(preset);
                },
                Localization.GetSettingError,
                () => { IsPositionsSaveInProgress = false; });
        }


        /// <summary>
        /// The descriptor's Stopped event runs the same shutdown as closing, except that the child
        /// view model and event subscriptions are kept.
        /// </summary>
        private void DescriptorOnStopped(object sender, EventArgs e)
        {
            Stop();
        }

        /// <summary>
        /// Starts InitializeAsync again without awaiting it, which creates a new _lifetime and
        /// session and reloads all data; failures go to TaskWatcher, and the player is restarted at
        /// once.
        /// </summary>
        private void DescriptorOnRestarted(object sender, EventArgs e)
        {
            TaskWatcher.Watch(InitializeAsync(), "OnvifCameraImagingSettingsViewModel.InitializeAsync() failed.");
            VideoPlayerViewModel.StartPlayer();
        }

        /// <summary>
        /// The dragged item itself is the drag data, and both move and copy are allowed; drop,
        /// finish and cancel need no action here.
        /// </summary>
        void IDragSource.StartDrag(IDragInfo dragInfo)
        {
            dragInfo.Effects = DragDropEffects.Move | DragDropEffects.Copy;
            dragInfo.Data = dragInfo.SourceItem;
        }

        bool IDragSource.CanStartDrag(IDragInfo dragInfo)
        {
            return true;
        }

        void IDragSource.Dropped(IDropInfo dropInfo)
        {
        }

        void IDragSource.DragDropOperationFinished(DragDropEffects operationResult, IDragInfo dragInfo)
        {
        }

        void IDragSource.DragCancelled()
        {
        }

        /// <summary>
        /// Returning true reports any exception during drag and drop as handled.
        /// </summary>
        bool IDragSource.TryCatchOccurredException(Exception exception)
        {
            return true;
        }

        /// <summary>
        /// Needs an initialised session, otherwise returns null. The marker identifies the channel
        /// by server host, port and channel id, and passing DoAsyncOperation gives the controls'
        /// camera calls the same timeout and error handling. CloseViewModel removes the event
        /// subscription added here.
        /// </summary>
        private ViewModelBase CreateControlsVm()
        {
            if (!_ptzSession.IsInited)
            {
                return null;
            }
            
            var marker = new ChannelMarker(Channel.Server.Host, Channel.Server.Port, Channel.ChannelId);
            var result = _viewModelFactory.CreateViewModel<OnvifPtzControlsViewModel>(
                new OnvifPtzControlsViewModel.ConstructorArgs(marker, _ptzSession, DoAsyncOperation));
            result.SettingsDialogInvoked += OnSettingsDialogInvoked;
            return result;
        }
        
        
        /// <summary>
        /// Shares the same session with the settings view; its back event switches to the controls
        /// view, and CloseViewModel removes that subscription.
        /// </summary>
        private ViewModelBase CreateSettingsVm()
        {
            var marker = new ChannelMarker(Channel.Server.Host, Channel.Server.Port, Channel.ChannelId);
            var result = _viewModelFactory.CreateViewModel<OnvifPtzSettingsViewModel>(
                new OnvifPtzSettingsViewModel.ConstructorArgs(marker, _ptzSession));
            result.BackCommandInvoked += OnBackCommandInvoked;
            return result;
        }


        /// <summary>
        /// The new controls view model is created and shown before the old one is unsubscribed and
        /// destroyed.
        /// </summary>
        private void OnBackCommandInvoked(object sender, EventArgs e)
        {
            var oldVm = CurrentPtzViewModel;
            CurrentPtzViewModel = CreateControlsVm();
            CloseViewModel(oldVm);
        }


        /// <summary>
        /// Same swap in the other direction, from the controls view to the settings view.
        /// </summary>
        private void OnSettingsDialogInvoked(object sender, EventArgs e)
        {
            var oldVm = CurrentPtzViewModel;
            CurrentPtzViewModel = CreateSettingsVm();
            CloseViewModel(oldVm);
        }

        /// <summary>
        /// Null is accepted; the handler removed depends on the view model's type, and the view
        /// model is then destroyed through Catel.
        /// </summary>
        private void CloseViewModel(IViewModel viewModel)
        {
            if (viewModel is OnvifPtzControlsViewModel oldPtzVm)
            {
                oldPtzVm.SettingsDialogInvoked -= OnSettingsDialogInvoked;
            }
            else if (viewModel is PtzSettingsViewModel oldPtzSettingsVm)
            {
                oldPtzSettingsVm.BackCommandInvoked -= OnBackCommandInvoked;
            }

            if (viewModel != null)
            {
                CatelViewModelHelper.Destroy(viewModel);
            }
        }
    }
}
