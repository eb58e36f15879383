/*
 * Drives the virtual-tests tab of a channel's analytics settings. It loads the server's list of
 * virtual tests, lets the user pick one and edit the rectangle where the test is overlaid, and
 * runs debug mode with a countdown until analytics starts. The view model holds the bindable state
 * and writes the chosen test id and bounds straight into the owner's ChannelInfo.AnalyticsChannel.
 * The work is split across three nested helpers: a loader, a bounds editor and a debug
 * coordinator. Each helper keeps a back reference to this view model and calls into the others,
 * for example when a selection change cancels bounds editing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using TelreRex.Analytics.SDK;
using RendaTra;
using ConfigGUI.Services;
using ConfigGUI.ViewModel.Base;
using ConfigGUI.ViewModel.EditChannelModules.EditChannelModules;
using ConfigGUI.ViewModel.EditChannelModules.Module;
using Config.GUI.Helpers.Wpf;
using TelreRex.UICommon;

namespace ConfigGUI.ViewModel.EditChannelModules
{
    /// <summary>
    /// Поддерживает вкладку виртуальных тестов модуля аналитики.
    /// </summary>
    public sealed class VirtualTestsViewModel : NotifyObject, IDisposable
    {
        /// <summary>
        /// The three helpers are created lazily through the Loader, BoundsEditor and
        /// DebugCoordinator properties, so these fields stay null until something first needs them.
        /// </summary>
        private VirtualTestsLoader _loader;
        private VirtualTestBoundsEditor _boundsEditor;
        private VirtualTestsDebugCoordinator _debugCoordinator;
        /// <summary>
        /// Supplies the channel configuration, server access, video controller and save provider
        /// that all three helpers work against.
        /// </summary>
        private readonly EditChannelSourceViewModel _owner;
        /// <summary>
        /// The command fields are filled once, on first access of their properties, so the view
        /// always binds to the same command instances.
        /// </summary>
        private System.Windows.Input.ICommand _webSocketVideoStartCommand;
        private System.Windows.Input.ICommand _startEditVirtualTestBoundsCommand;
        private System.Windows.Input.ICommand _cancelEditVirtualTestBoundsCommand;
        private System.Windows.Input.ICommand _applyEditVirtualTestBoundsCommand;
        private bool _isVirtualTestingEnabled;
        private bool _isVirtualTestsLoading;
        private string _virtualTestsLoadingError;
        private string _virtualTestsStartingMessage;
        /// <summary>
        /// Set only by the loader. It is either the server's list or, when the server returned
        /// null, a single placeholder entry.
        /// </summary>
        private IReadOnlyList<VirtualTestInfo> _accessibleVirtualTests;
        private VirtualTestInfo _selectedVirtualTest;
        /// <summary>
        /// Holds the overlay rectangle in the same units the shape editor uses. When no sample size
        /// is known, a new rectangle is built with height 1.
        /// </summary>
        private RectangleF _virtualTestBounds;
        private bool _isVirtualTestBoundsEditing;

        public VirtualTestsViewModel(EditChannelSourceViewModel owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// The helpers are built on demand and hold a reference to this instance. Even Dispose goes
        /// through these properties, so it can create a helper only to dispose it.
        /// </summary>
        private VirtualTestsLoader Loader => _loader ?? (_loader = new VirtualTestsLoader(this));
        private VirtualTestBoundsEditor BoundsEditor => _boundsEditor ?? (_boundsEditor = new VirtualTestBoundsEditor(this));
        private VirtualTestsDebugCoordinator DebugCoordinator => _debugCoordinator ?? (_debugCoordinator = new VirtualTestsDebugCoordinator(this));

        /// <summary>
        /// Decided from the owner's reported server version, so the result can change when the
        /// owner connects to a different server.
        /// </summary>
        public bool IsVirtualTestingSupported => ServerFeatures.IsVirtualTestingSupported(_owner.GetVersion());

        public ImageSize ImageSize => _owner.ImageSize;
        public System.Windows.Input.ICommand WebSocketVideoStartCommand => _webSocketVideoStartCommand ?? (_webSocketVideoStartCommand = new Config.GUI.Helpers.Wpf.CommandHandler(ToggleDebugMode));
        public System.Windows.Input.ICommand StartEditVirtualTestBoundsCommand => _startEditVirtualTestBoundsCommand ?? (_startEditVirtualTestBoundsCommand = new Config.GUI.Helpers.Wpf.CommandHandler(StartEditVirtualTestBounds));
        public System.Windows.Input.ICommand CancelEditVirtualTestBoundsCommand => _cancelEditVirtualTestBoundsCommand ?? (_cancelEditVirtualTestBoundsCommand = new Config.GUI.Helpers.Wpf.CommandHandler(CancelEditVirtualTestBounds));
        public System.Windows.Input.ICommand ApplyEditVirtualTestBoundsCommand => _applyEditVirtualTestBoundsCommand ?? (_applyEditVirtualTestBoundsCommand = new Config.GUI.Helpers.Wpf.CommandHandler(ApplyEditVirtualTestBounds));

        public bool IsVirtualTestingEnabled
        {
            get => _isVirtualTestingEnabled;
            set
            {
                // RaisePropertyChanged returns false when the value is unchanged. Setting the same
                // value again therefore starts no new load and no cancellation.
                if (!RaisePropertyChanged(ref _isVirtualTestingEnabled, value, nameof(IsVirtualTestingEnabled))) return;
                Loader.HandleTestingChanged();
            }
        }

        public bool IsVirtualTestsLoading
        {
            get => _isVirtualTestsLoading;
            // Both the loader and the bounds editor's sample fetch set this flag, so either
            // operation shows the same busy state.
            private set => RaisePropertyChanged(ref _isVirtualTestsLoading, value, nameof(IsVirtualTestsLoading));
        }

        public string VirtualTestsLoadingError
        {
            get => _virtualTestsLoadingError;
            private set => RaisePropertyChanged(ref _virtualTestsLoadingError, value, nameof(VirtualTestsLoadingError));
        }

        public string VirtualTestsStartingMessage
        {
            get => _virtualTestsStartingMessage;
            private set => RaisePropertyChanged(ref _virtualTestsStartingMessage, value, nameof(VirtualTestsStartingMessage));
        }

        public IReadOnlyList<VirtualTestInfo> AccessibleVirtualTests
        {
            get => _accessibleVirtualTests;
            private set => RaisePropertyChanged(ref _accessibleVirtualTests, value, nameof(AccessibleVirtualTests));
        }

        public VirtualTestInfo SelectedVirtualTest
        {
            get => _selectedVirtualTest;
            set
            {
                // Every real change writes the new id into the channel config and drops any sample
                // fetch or bounds edit that belongs to the previous test.
                if (!RaisePropertyChanged(ref _selectedVirtualTest, value, nameof(SelectedVirtualTest))) return;
                Loader.HandleSelectedVirtualTestChanged();
            }
        }

        public RectangleF VirtualTestBounds
        {
            get => _virtualTestBounds;
            set
            {
                // The channel config is updated only when the value actually changes, so
                // reassigning the same rectangle writes nothing.
                if (!RaisePropertyChanged(ref _virtualTestBounds, value, nameof(VirtualTestBounds))) return;
                _owner.ChannelInfo.AnalyticsChannel.VirtualTestDest = value;
            }
        }

        public bool IsVirtualTestBoundsEditing
        {
            get => _isVirtualTestBoundsEditing;
            // The bounds editor also clears this flag when editing is cancelled or applied, and
            // HandleNoVideoSignal clears it as well.
            set => RaisePropertyChanged(ref _isVirtualTestBoundsEditing, value, nameof(IsVirtualTestBoundsEditing));
        }

        /// <summary>
        /// Copies the saved channel state into the view model. A stored test id turns testing on,
        /// which starts loading the list. An empty id leaves the flag as it was and never turns it
        /// off.
        /// </summary>
        public void InitializeFromChannelInfo()
        {
            if (!string.IsNullOrEmpty(_owner.ChannelInfo.AnalyticsChannel.VirtualTestId))
                IsVirtualTestingEnabled = true;

            // The bounds are always copied, even when no test id is stored. Assigning them also
            // writes them back into the channel config.
            VirtualTestBounds = _owner.ChannelInfo.AnalyticsChannel.VirtualTestDest;
        }

        public void SetTestingEnabled(bool isEnabled) => IsVirtualTestingEnabled = isEnabled;

        /// <summary>
        /// ImageSize is read straight from the owner, so the owner must call this to refresh
        /// bindings when its size changes.
        /// </summary>
        public void NotifyImageSizeChanged() => OnPropertyChanged(nameof(ImageSize));

        public void HandleNoVideoSignal() => IsVirtualTestBoundsEditing = false;

        /// <summary>
        /// Shaped as an event handler so it can be attached to the owner's image-size event. It
        /// rebuilds the bounds shape for the new frame size.
        /// </summary>
        public void HandleImageSizeChanged(object sender, EventArgs e) => BoundsEditor.HandleImageSizeChanged();

        /// <summary>
        /// Shaped as an event handler for the save event. It restarts the analytics-start countdown
        /// when debug mode is on.
        /// </summary>
        public void HandleSaveSettings(object sender, EventArgs e) => DebugCoordinator.HandleSaveSettings();

        /// <summary>
        /// The coordinator goes first and switches debug mode off on the owner. The editor then
        /// cancels its sample fetch and any open edit. The loader goes last and cancels a pending
        /// list load.
        /// </summary>
        public void Dispose()
        {
            DebugCoordinator.Dispose();
            BoundsEditor.Dispose();
            Loader.Dispose();
        }

        private void StartEditVirtualTestBounds() => BoundsEditor.StartEditBounds();

        private void CancelEditVirtualTestBounds() => BoundsEditor.CancelEditBounds();

        private void ApplyEditVirtualTestBounds() => BoundsEditor.ApplyEditBounds();

        private void ToggleDebugMode() => DebugCoordinator.ToggleDebugMode();

        /// <summary>
        /// Выполняет асинхронную загрузку списка доступных виртуальных тестов с корректным возвратом в поток UI.
        /// </summary>
        private sealed class VirtualTestsLoader
        {
            /// <summary>
            /// Shown through VirtualTestsLoadingError whenever the server returns a null or empty
            /// list.
            /// </summary>
            private const string NoVirtualTestsMessage = "Виртуальных тестов не найдено. Необходимо подложить файлы с тестами согласно документации.";
            private readonly VirtualTestsViewModel _viewModel;
            /// <summary>
            /// Belongs to the current list load. It is replaced on each reload and cancelled when
            /// testing is turned off.
            /// </summary>
            private CancellationTokenSource _loadCancellationTokenSource;

            /// <summary>
            /// Инициализирует экземпляр <see cref="VirtualTestsViewModel.VirtualTestsLoader"/>.
            /// </summary>
            public VirtualTestsLoader(VirtualTestsViewModel viewModel)
            {
                _viewModel = viewModel;
            }

            /// <summary>
            /// Высвобождает ресурсы загрузчика.
            /// </summary>
            public void Dispose()
            {
                // Only the pending list request is cancelled. Values already applied to the view
                // model are kept.
                VirtualTestsCancellation.Cancel(ref _loadCancellationTokenSource);
            }

            /// <summary>
            /// Handles testing changed.
            /// </summary>
            public void HandleTestingChanged()
            {
                // Turning testing on always starts a fresh load. Turning it off cancels that load,
                // closes any bounds edit and clears the selection.
                if (_viewModel.IsVirtualTestingEnabled)
                {
                    UpdateTestsList();
                }
                else
                {
                    VirtualTestsCancellation.Cancel(ref _loadCancellationTokenSource);
                    _viewModel.BoundsEditor.CancelPendingSampleRequest();
                    _viewModel.BoundsEditor.CancelEditBounds();
                    // Clearing the selection runs HandleSelectedVirtualTestChanged, which sets the
                    // channel's VirtualTestId to null. The saved test is therefore dropped once
                    // testing is disabled.
                    _viewModel.SelectedVirtualTest = null;
                }
            }

            /// <summary>
            /// Handles selected virtual test changed.
            /// </summary>
            public void HandleSelectedVirtualTestChanged()
            {
                // Keeps the channel config's test id in step with the selection. A null selection
                // writes a null id.
                _viewModel._owner.ChannelInfo.AnalyticsChannel.VirtualTestId = _viewModel.SelectedVirtualTest?.Id;
                // Any sample fetch or open edit was made for the old test, so both are discarded
                // before the new test is used.
                _viewModel.BoundsEditor.CancelPendingSampleRequest();
                _viewModel.BoundsEditor.CancelEditBounds();
            }

            /// <summary>
            /// Updates tests list.
            /// </summary>
            private void UpdateTestsList()
            {
                // The flag is raised on the calling thread and cleared on the UI thread in the
                // finally block, whether the load succeeds or fails.
                _viewModel.IsVirtualTestsLoading = true;
                // Cancelling first means that, when loads overlap, only the newest one keeps a
                // live token.
                VirtualTestsCancellation.Cancel(ref _loadCancellationTokenSource);
                _loadCancellationTokenSource = new CancellationTokenSource();

                // TaskWatcher receives the task together with a failure message. The token is also
                // passed to Task.Run, so a load cancelled before it starts never runs its body.
                TaskWatcher.Watch(Task.Run(async () =>
                {
                    // The server address is taken from the owner's active server data at the
                    // moment the task runs.
                    var serverUri = _viewModel._owner.GetVirtualTestsServerUri(_viewModel._owner.ActiveServerData);
                    try
                    {
                        // The token is read from the field when this line runs. That field belongs
                        // to whichever load was started most recently.
                        var tests = await _viewModel._owner.LoadVirtualTestsAsync(serverUri, _loadCancellationTokenSource.Token);
                        // The list is applied on the UI thread because it raises property changes
                        // and changes the selection, and bound controls expect that.
                        await InvokeOnUiThreadAsync(() => ApplyLoadedTests(tests));
                    }
                    catch
                    {
                    }
                    finally
                    {
                        await InvokeOnUiThreadAsync(() => _viewModel.IsVirtualTestsLoading = false);
                    }
                }, _loadCancellationTokenSource.Token), "GetVirtualTests has failed");
            }

            /// <summary>
            /// Применяет loaded tests.
            /// </summary>
            private void ApplyLoadedTests(IReadOnlyList<VirtualTestInfo> tests)
            {
                // A null list and an empty list both show the message. With an empty list,
                // AccessibleVirtualTests stays empty and the selection becomes null.
                _viewModel.VirtualTestsLoadingError = tests == null || tests.Count == 0 ? NoVirtualTestsMessage : null;
                // Only a null result is replaced, by one entry with an empty id labelled "Нет". An
                // empty list is kept as it is.
                _viewModel.AccessibleVirtualTests = tests == null ? new[] { new VirtualTestInfo(string.Empty, "Нет", 0) } : tests;
                // A saved id selects the matching entry, or null when the new list does not
                // contain it. With no saved id, the first entry is selected. For the null case
                // that is the placeholder, whose empty id then becomes the channel's
                // VirtualTestId.
                _viewModel.SelectedVirtualTest = !string.IsNullOrEmpty(_viewModel._owner.ChannelInfo.AnalyticsChannel.VirtualTestId)
                    ? _viewModel.AccessibleVirtualTests.FirstOrDefault(item => item.Id == _viewModel._owner.ChannelInfo.AnalyticsChannel.VirtualTestId)
                    : _viewModel.AccessibleVirtualTests.FirstOrDefault();
            }

            /// <summary>
            /// Выполняет invoke on ui thread async.
            /// </summary>
            private static Task InvokeOnUiThreadAsync(Action action)
            {
                // Application.Current can be null, for example outside a running WPF application.
                // In that case the action runs directly on the current thread.
                var dispatcher = System.Windows.Application.Current?.Dispatcher;
                if (dispatcher == null)
                {
                    action();
                    return Task.CompletedTask;
                }

                // Returns the dispatcher operation's task, so callers can await until the action
                // has finished on the UI thread.
                return dispatcher.InvokeAsync(action).Task;
            }
        }

        /// <summary>
        /// Управляет редактором бирулек виртуального теста и загрузкой сэмплов.
        /// </summary>
        private sealed class VirtualTestBoundsEditor
        {
            /// <summary>
            /// Display name given to the single bounds polygon in the shape editor.
            /// </summary>
            private const string BoundsShapeName = "Область наложения виртуального теста";
            private readonly VirtualTestsViewModel _viewModel;
            /// <summary>
            /// Belongs to the sample-image fetch started by StartEditBounds.
            /// CancelPendingSampleRequest cancels it.
            /// </summary>
            private CancellationTokenSource _sampleCancellationTokenSource;
            /// <summary>
            /// The editor surface placed into the shared plugin container while editing. It is kept
            /// after editing ends, with its shape removed.
            /// </summary>
            private ConstructorFigure _constructorFigure;
            /// <summary>
            /// Non-null exactly while a bounds edit is open. CancelEditBounds and ApplyEditBounds
            /// treat null as nothing to do.
            /// </summary>
            private ShapeRule _virtualTestRestBoundShape;

            /// <summary>
            /// Инициализирует экземпляр <see cref="VirtualTestsViewModel.VirtualTestBoundsEditor"/>.
            /// </summary>
            public VirtualTestBoundsEditor(VirtualTestsViewModel viewModel)
            {
                _viewModel = viewModel;
            }

            /// <summary>
            /// Высвобождает ресурсы редактора.
            /// </summary>
            public void Dispose()
            {
                CancelPendingSampleRequest();
                CancelEditBounds();
            }

            /// <summary>
            /// Отменяет pending sample request.
            /// </summary>
            public void CancelPendingSampleRequest()
            {
                VirtualTestsCancellation.Cancel(ref _sampleCancellationTokenSource);
            }

            /// <summary>
            /// Handles image size changed.
            /// </summary>
            public void HandleImageSizeChanged()
            {
                // Nothing happens for a zero-sized frame or when no edit is open.
                if (_viewModel.ImageSize.Width == 0 || _viewModel.ImageSize.Height == 0 || _constructorFigure == null || _virtualTestRestBoundShape == null)
                    return;

                // The shape is removed and rebuilt from its own points, aspect ratio and
                // background, so its copy shows the new frame size. A missing aspect ratio falls
                // back to 1.
                _constructorFigure.Shapes.Remove(_virtualTestRestBoundShape);
                _constructorFigure.Width = _viewModel.ImageSize.Width;
                _constructorFigure.Height = _viewModel.ImageSize.Height;
                _virtualTestRestBoundShape = CreateBoundsShape(
                    _virtualTestRestBoundShape.Points,
                    _virtualTestRestBoundShape.AspectRatio ?? 1f,
                    _virtualTestRestBoundShape.BackgroundImageSource);
                // Layout is refreshed after the figure is resized and before the rebuilt shape is
                // added back.
                _constructorFigure.UpdateLayout();

                // In 3D depth display the shape is left off the figure. OnUpdateImage adds or
                // removes it when the depth mode changes.
                if (_viewModel._owner.VideoController.VideoRealtimeController.DisplayDepth3d)
                    return;

                AddShape(_virtualTestRestBoundShape);
            }

            /// <summary>
            /// Запускает редактирование bounds.
            /// </summary>
            public async void StartEditBounds()
            {
                // Without a selected test there is no sample to fetch, so editing does not start.
                // The placeholder's empty id also stops here.
                var virtualTestId = _viewModel.SelectedVirtualTest?.Id;
                if (string.IsNullOrEmpty(virtualTestId))
                    return;

                // A previous fetch is cancelled before the field gets a new source, so only the
                // latest request can complete.
                CancelPendingSampleRequest();
                _sampleCancellationTokenSource = new CancellationTokenSource();

                var serverUri = _viewModel._owner.GetVirtualTestsServerUri(_viewModel._owner.ActiveServerData);
                var initialBounds = _viewModel.VirtualTestBounds;
                // The initial ratio comes from the saved bounds. For example, width 0.4 and height
                // 0.3 give 1.333, and empty bounds give 1.
                var aspectRatio = !initialBounds.IsEmpty ? initialBounds.Width / initialBounds.Height : 1f;
                BitmapImage backgroundImage = null;
                VirtualTestSampleImage sample = null;
                Exception sampleLoadError = null;

                try
                {
                    _viewModel.IsVirtualTestsLoading = true;
                    sample = await _viewModel._owner.LoadVirtualTestSampleAsync(serverUri, virtualTestId, _sampleCancellationTokenSource.Token);
                    // The sample's 3D data is passed to the realtime controller along with
                    // OnUpdateImage as a callback. When the sample is null, null is passed
                    // instead.
                    _viewModel._owner.VideoController?.VideoRealtimeController?.SetVirtualData3D(sample?.Data3D, OnUpdateImage);

                    // A PNG sample becomes the shape's background and replaces the aspect ratio
                    // with the image's width divided by its height.
                    if (sample?.Type == CompressedImageType.Png)
                    {
                        backgroundImage = LoadPng(sample.Data);
                        aspectRatio = (float)(backgroundImage.Width / backgroundImage.Height);
                    }
                }
                catch (Exception ex)
                {
                    // The error is kept but not shown. Editing goes on without a background image
                    // and with the aspect ratio computed so far.
                    sampleLoadError = ex;
                }
                finally
                {
                    _viewModel.IsVirtualTestsLoading = false;
                }

                // When no bounds are saved, a starting rectangle is built. With 3D data it is the
                // unit square. Otherwise the height is 1 and the width is 1 divided by the ratio,
                // so ratio 2 gives width 0.5.
                if (initialBounds.IsEmpty)
                {
                    initialBounds = sample?.Data3D != null
                        ? new RectangleF(0, 0, 1, 1)
                        : new RectangleF(0, 0, 1f / aspectRatio, 1);
                }

                // Saving and debug mode are both disabled while editing. CancelEditBounds turns
                // them back on.
                _viewModel._owner.SaveSettingsProviderInternal.IsSaveBtnEnabled = false;
                _viewModel._owner.SetDebugModeAvailability(false);

                // A zero image size falls back to 256 by 256, so the figure always has a usable
                // size.
                _constructorFigure = new ConstructorFigure
                {
                    Width = _viewModel.ImageSize.Width > 0 ? _viewModel.ImageSize.Width : 256,
                    Height = _viewModel.ImageSize.Height > 0 ? _viewModel.ImageSize.Height : 256,
                    Shapes = new System.Collections.ObjectModel.ObservableCollection<ShapeRule>(),
                };
                // The editor surface is shown through a static container that other analytics
                // modules also use. CancelEditBounds clears it.
                AnalyticsModuleCommonViewModel.PluginContainer.Content = _constructorFigure;

                // The rectangle is given as four corners in clockwise order starting top-left. The
                // shape is created here but added to the figure only through AddShape.
                _virtualTestRestBoundShape = CreateBoundsShape(
                    new[]
                    {
                        new System.Windows.Point(initialBounds.Left, initialBounds.Top),
                        new System.Windows.Point(initialBounds.Right, initialBounds.Top),
                        new System.Windows.Point(initialBounds.Right, initialBounds.Bottom),
                        new System.Windows.Point(initialBounds.Left, initialBounds.Bottom),
                    },
                    aspectRatio,
                    backgroundImage);

                // After a short delay, the shape is shown or hidden according to the current depth
                // mode. Without a realtime controller the shape is never added at this point.
                if (_viewModel._owner.VideoController?.VideoRealtimeController != null)
                {
                    await Task.Delay(TimeSpan.FromMilliseconds(10));
                    OnUpdateImage(_viewModel._owner.VideoController.VideoRealtimeController.DisplayDepth3d);
                }
            }

            /// <summary>
            /// Отменяет edit bounds.
            /// </summary>
            public async void CancelEditBounds()
            {
                // Returns at once when no edit is open, so repeated cancels and calls from the
                // disable or selection paths are harmless.
                if (_virtualTestRestBoundShape == null)
                    return;

                // Resets the states that StartEditBounds changed: save is enabled, the editing
                // flag is cleared and the container content is removed.
                _viewModel._owner.SaveSettingsProviderInternal.IsSaveBtnEnabled = true;
                _viewModel.IsVirtualTestBoundsEditing = false;
                AnalyticsModuleCommonViewModel.PluginContainer.Content = null;
                if (_viewModel._owner.VideoController?.VideoRealtimeController != null)
                    await _viewModel._owner.VideoController.VideoRealtimeController.ResetVirtualData3DAsync();
                _constructorFigure?.Shapes.Remove(_virtualTestRestBoundShape);
                _virtualTestRestBoundShape = null;
                _viewModel._owner.SetDebugModeAvailability(true);
                // The owner's websocket button is refreshed as a state that did not follow a save.
                _viewModel.DebugCoordinator.UpdateWebSocketButtonState(false);
            }

            /// <summary>
            /// Применяет edit bounds.
            /// </summary>
            public void ApplyEditBounds()
            {
                // Applying only makes sense while an edit is open and its figure exists.
                if (_constructorFigure == null || _virtualTestRestBoundShape == null)
                    return;

                // Rules are updated before reading so that the restricted rectangle matches the
                // shape's current points.
                _constructorFigure.UpdateRules();
                var bounds = _virtualTestRestBoundShape.GetRestrictedRect();
                // Assigning through the property also writes the rectangle into the channel config
                // before the edit is closed.
                _viewModel.VirtualTestBounds = new RectangleF((float)bounds.X, (float)bounds.Y, (float)bounds.Width, (float)bounds.Height);
                CancelEditBounds();
            }

            /// <summary>
            /// Handles update image.
            /// </summary>
            private async void OnUpdateImage(bool use3Depth)
            {
                // The delay lets the caller's work finish first. The edit may be closed during the
                // delay, hence the null check that follows.
                await Task.Delay(TimeSpan.FromMilliseconds(10));

                if (_constructorFigure == null || _virtualTestRestBoundShape == null)
                    return;

                // In depth mode the shape is hidden. Otherwise it is added to the figure again.
                if (use3Depth)
                    _constructorFigure.Shapes.Remove(_virtualTestRestBoundShape);
                else
                    AddShape(_virtualTestRestBoundShape);
            }

            /// <summary>
            /// Выполняет add shape.
            /// </summary>
            private void AddShape(ShapeRule shape)
            {
                // Does nothing when either the shape or the figure is null.
                if (shape == null || _constructorFigure == null)
                    return;

                _constructorFigure.Shapes.Add(shape);

                // The shape cannot be edited for a 3D images source or a 3D camera source. For a
                // realtime server source the next check sets the value again from that source's
                // own 3D flag.
                shape.IsEditable = !(_viewModel._owner.CurrentSourceViewModel is EditChannelImagesSourceViewModel imagesVm && imagesVm.Is3DSource)
                                   && !(_viewModel._owner.CurrentSourceViewModel is EditChannelCamera3DSourceViewModel);
                if (_viewModel._owner.CurrentSourceViewModel is EditChannelRealtimeServerSourceViewModel realtimeSourceVm)
                    shape.IsEditable = !realtimeSourceVm.Is3DSource;
            }

            /// <summary>
            /// Выполняет create bounds shape.
            /// </summary>
            private static ShapeRule CreateBoundsShape(IReadOnlyList<System.Windows.Point> points, float aspectRatio, System.Windows.Media.ImageSource backgroundImage)
                => new ShapeRule(
                    1,
                    BoundsShapeName,
                    isPolygon: true,
                    isRestricted: true,
                    canBeDeleted: false,
                    points.ToArray(),
                    hasMiddlePoints: false,
                    maxPointCount: 4,
                    minPointCount: 4,
                    false,
                    null,
                    null,
                    "5 2")
                {
                    AspectRatio = aspectRatio,
                    BackgroundImageSource = backgroundImage,
                    BackgroundImageOpacity = 1,
                };

            /// <summary>
            /// Выполняет load png.
            /// </summary>
            private static BitmapImage LoadPng(byte[] bytes)
            {
                // CacheOption.OnLoad makes EndInit read the whole stream, so the image stays
                // usable after the using block closes the memory stream.
                using var stream = new MemoryStream(bytes);
                var image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();

                return image;
            }
        }

        /// <summary>
        /// Координирует отладочный режим, виртуального теста и состояние транспорта.
        /// </summary>
        private sealed class VirtualTestsDebugCoordinator
        {
            /// <summary>
            /// Debug state lives on the owner's DebugModeController. This class only switches it
            /// and reports the time left.
            /// </summary>
            private readonly VirtualTestsViewModel _viewModel;
            /// <summary>
            /// Ticks every second to refresh the countdown and disposes itself once the expected
            /// start time has passed.
            /// </summary>
            private Timer _initializationPredictionTimer;

            /// <summary>
            /// Инициализирует экземпляр <see cref="VirtualTestsViewModel.VirtualTestsDebugCoordinator"/>.
            /// </summary>
            public VirtualTestsDebugCoordinator(VirtualTestsViewModel viewModel)
            {
                _viewModel = viewModel;
            }

            /// <summary>
            /// Высвобождает ресурсы координатора.
            /// </summary>
            public void Dispose()
            {
                // Stops the countdown and always switches debug mode off on the owner.
                _initializationPredictionTimer?.Dispose();
                _viewModel._owner.DebugModeController.IsDebugModeActive = false;
            }

            /// <summary>
            /// Handles save settings.
            /// </summary>
            public void HandleSaveSettings()
            {
                // A save restarts the countdown only while debug mode is on, because the expected
                // start time is counted from SaveTime.
                if (_viewModel._owner.DebugModeController.IsDebugModeActive)
                {
                    StartInitializationPredictionTimer();
                    UpdateVirtualTestStartMessage();
                }

                // The owner's websocket button is refreshed as a post-save state whether or not
                // debug mode is on.
                UpdateWebSocketButtonState(afterSave: true);
            }

            /// <summary>
            /// Выполняет toggle debug mode.
            /// </summary>
            public void ToggleDebugMode()
            {
                // The timer is stopped or started before the flag flips, based on the state before
                // the toggle.
                if (_viewModel._owner.DebugModeController.IsDebugModeActive)
                    _initializationPredictionTimer?.Dispose();
                else
                    StartInitializationPredictionTimer();

                _viewModel._owner.DebugModeController.IsDebugModeActive = !_viewModel._owner.DebugModeController.IsDebugModeActive;
                // Called after the flip, so switching off clears the message and switching on
                // shows the countdown.
                UpdateVirtualTestStartMessage();
            }

            /// <summary>
            /// Обновляет websocket button state.
            /// </summary>
            public void UpdateWebSocketButtonState(bool afterSave)
            {
                // Only a realtime server source has this button. For any other source this does
                // nothing.
                var sourceViewModel = _viewModel._owner.CurrentSourceViewModel;
                (sourceViewModel as EditChannelRealtimeServerSourceViewModel)?.UpdateWebSocketButtonState(afterSave);
            }

            /// <summary>
            /// Выполняет start initialization prediction timer.
            /// </summary>
            private void StartInitializationPredictionTimer()
            {
                // Any earlier timer is disposed first, so only one countdown runs at a time.
                _initializationPredictionTimer?.Dispose();
                // The callback runs on a thread-pool thread every second, starting one second from
                // now.
                _initializationPredictionTimer = new Timer(_ =>
                {
                    UpdateVirtualTestStartMessage();

                    // The timer stops once SaveTime plus the average initialization time lies in
                    // the past. By then the message has already changed to its final text.
                    if (_viewModel._owner.SaveSettingsProviderInternal.SaveTime + Constants.AverageInitializationTime < DateTime.Now)
                        _initializationPredictionTimer?.Dispose();
                }, null, TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1));
            }

            /// <summary>
            /// Обновляет virtual test start message.
            /// </summary>
            private void UpdateVirtualTestStartMessage()
            {
                // With debug mode off the message is removed entirely.
                if (!_viewModel._owner.DebugModeController.IsDebugModeActive)
                {
                    _viewModel.VirtualTestsStartingMessage = null;
                    return;
                }

                // Time left is SaveTime plus the average initialization time, minus now. For
                // example, 12.7 seconds left shows 12, and zero or less shows the running message.
                var remained = _viewModel._owner.SaveSettingsProviderInternal.SaveTime + Constants.AverageInitializationTime - DateTime.Now;
                _viewModel.VirtualTestsStartingMessage = remained > TimeSpan.Zero ? $"До начала работы аналитики {(int)remained.TotalSeconds} сек." : "Аналитика работает.";
            }
        }

        /// <summary>
        /// Shared helper that cancels, disposes and clears a tracked token source through a ref, so
        /// the loader and editor fields become null.
        /// </summary>
        private static class VirtualTestsCancellation
        {
            /// <summary>
            /// Cancels cancellation token source if it exists.
            /// </summary>
            /// <param name="cancellationTokenSource">Tracked source.</param>
            public static void Cancel(ref CancellationTokenSource cancellationTokenSource)
            {
                // Does nothing for null, so calling it repeatedly or on a source that never
                // existed is allowed.
                if (cancellationTokenSource == null)
                    return;

                try
                {
                    // Cancel is skipped when cancellation was already requested. The source is
                    // disposed in both cases.
                    if (!cancellationTokenSource.IsCancellationRequested)
                        cancellationTokenSource.Cancel();

                    cancellationTokenSource.Dispose();
                }
                catch
                {
                    // Ignore cancellation races during shutdown.
                }

                // The field is cleared even when Cancel or Dispose threw, so the next call sees no
                // source.
                cancellationTokenSource = null;
            }
        }
    }
}
