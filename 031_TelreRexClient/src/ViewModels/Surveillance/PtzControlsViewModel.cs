/*
 * Exposes camera pan, tilt, zoom, focus, auto-pan and preset control to the view as Catel commands
 * and bindable properties, most of which forward to an injected PTZ session. The constructor wires
 * the commands, restores stored user preferences for the session's source, starts a background
 * fetch of the preset list when the session supports one, and hooks a joystick controller whose
 * sends switch the view into hidden mode. Hot keys arrive through OnHotKeyPressed and
 * OnHotKeyReleased; releasing a movement key stops the session. Drag input is collapsed into at
 * most one pending delayed pan-tilt call, and CloseAsync releases that action, the joystick
 * controller and the diagnostic subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls.Primitives;
using Catel.Data;
using Catel.MVVM;
using JetBrains.Annotations;
using TelreRex.Client.Models;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.GamePad;
using TelreRex.UICommon.Controls;

namespace TelreRex.Client.ViewModels.Surveillance
{   
    public class PtzControlsViewModel : ViewModelBase {
    
        public static readonly PropertyData PositionProperty = RegisterProperty<PtzControlsViewModel, int?>(x => x.Position);

        public static readonly PropertyData IsHiddenModeProperty = RegisterProperty<PtzControlsViewModel, bool>(x => x.IsHiddenMode);

        public static readonly PropertyData IsExpandedProperty = RegisterProperty<PtzControlsViewModel, bool>(x => x.IsExpanded);

        /// <summary>
        /// Defaults to an empty array so bindings see an empty list until the diagnostic target
        /// first reports errors.
        /// </summary>
        public static readonly PropertyData DiagnosticMessageProperty = RegisterProperty<PtzControlsViewModel, IReadOnlyList<IErrorDescriptor>>(x => x.DiagnosticMessages, Array.Empty<IErrorDescriptor>());
        
        /// <summary>
        /// Defaults to an empty array, so GoToPosition's name lookup works before the background
        /// preset fetch has finished.
        /// </summary>
        public static readonly PropertyData PrepositionsProperty = RegisterProperty<PtzControlsViewModel, IReadOnlyCollection<PresetDescription>>(x => x.Prepositions, Array.Empty<PresetDescription>());
        
        public static readonly PropertyData SelectedPrepositionProperty = RegisterProperty<PtzControlsViewModel, PresetDescription>(x => x.SelectedPreposition);
        
        public static readonly PropertyData SelectedPrepositionNameProperty = RegisterProperty<PtzControlsViewModel, string>(x => x.SelectedPrepositionName);

        private readonly JoystickPtzController _joystickPtzController;

        private readonly TelreRex.Client.Models.DiagnosticTargetImplementation _diagnosticTarget;
        
        private readonly IDisposable _ptzSessionDiagnosticWatching;
        
        private readonly TelreRex.Client.Models.PtzUserPreferencesManager _preferencesManager;

        /// <summary>
        /// Latest drag delta, overwritten by every drag and read by the pending pan-tilt action
        /// when it fires, so only the newest value is sent.
        /// </summary>
        private float _positionX;
        
        private float _positionY;
        
        /// <summary>
        /// Delta from the last successful PanTiltAsync call, used to choose the delay for the next
        /// scheduled action.
        /// </summary>
        private float _previousX;
        
        private float _previousY;
        
        /// <summary>
        /// Set by StopCommand and cleared by each drag; a pending pan-tilt action checks it and
        /// sends nothing if a stop came after the last drag.
        /// </summary>
        private bool _isStopped;

        /// <summary>
        /// Non-null while a delayed pan-tilt is pending; the action sets it back to null when it
        /// runs, so the next drag schedules a new one.
        /// </summary>
        private DelayedAction _panTiltAction;

        public event EventHandler SettingsDialogInvoked;

        public PtzControlsViewModel(
            [NotNull] IPtzSession ptzSession,
            [NotNull] TelreRex.Client.Models.PtzUserPreferencesManager preferencesManager,
            [NotNull] IJoystick joystick) {
            PtzSession = ptzSession ?? throw new ArgumentNullException(nameof(ptzSession));
            _preferencesManager = preferencesManager ?? throw new ArgumentNullException(nameof(preferencesManager));

            // The callback pushes each reported error list into DiagnosticMessages; the
            // subscription returned by Watch is disposed in CloseAsync.
            _diagnosticTarget =
                new TelreRex.Client.Models.DiagnosticTargetImplementation(errors => DiagnosticMessages = errors);
            _ptzSessionDiagnosticWatching = _diagnosticTarget.Watch(PtzSession.Diagnostic);
            

            // The flag is set before Stop so that a pan-tilt action already scheduled by a drag
            // does not start the camera moving again after the stop.
            StopCommand = new Command(() => {
                _isStopped = true;
                PtzSession.Stop();
            });

            // Can-execute predicates read the session's capability flags, so buttons for
            // unsupported features are disabled.
            ZoomInStartCommand = new Command(PtzSession.ZoomIn, () => IsZoomSupported);
            ZoomOutStartCommand = new Command(PtzSession.ZoomOut, () => IsZoomSupported);

            FocusInStartCommand = new Command(PtzSession.FocusIn, () => IsFocusSupported);
            FocusOutStartCommand = new Command(PtzSession.FocusOut, () => IsFocusSupported);

            LeftStartCommand = new Command(PtzSession.Left, () => IsHorizontalPanSupported);
            RightStartCommand = new Command(PtzSession.Right, () => IsHorizontalPanSupported);
            UpStartCommand = new Command(PtzSession.Up, () => IsVerticalPanSupported);
            DownStartCommand = new Command(PtzSession.Down, () => IsVerticalPanSupported);

            // Diagonal moves need both axes, so they are enabled only when horizontal and vertical
            // pan are both supported.
            TopLeftStartCommand =
                new Command(PtzSession.UpLeft, () => IsHorizontalPanSupported && IsVerticalPanSupported);
            TopRightStartCommand =
                new Command(PtzSession.UpRight, () => IsHorizontalPanSupported && IsVerticalPanSupported);
            DownLeftStartCommand =
                new Command(PtzSession.DownLeft, () => IsHorizontalPanSupported && IsVerticalPanSupported);
            DownRightStartCommand =
                new Command(PtzSession.DownRight, () => IsHorizontalPanSupported && IsVerticalPanSupported);

            AutoPanStartCommand = new Command(PtzSession.StartAutoPan, () => IsAutoPanSupported);
            AutoPanStopCommand = new Command(PtzSession.StopAutoPan, () => IsAutoPanSupported);

            PanTiltCommand = new Command<DragDeltaEventArgs>(PanTilt);
            GoToPositionCommand = new Command(GoToPosition);
            SettingsCommand = new Command(() => SettingsDialogInvoked?.Invoke(this, EventArgs.Empty));

            // A negative maximum index hides the preset controls; for example MaximumIndex -1
            // gives ShowPrepositions false, while 0 gives true.
            MinimumPositionIndex = PtzSession.PositionDescriptions.MinimumIndex;
            MaximumPositionIndex = PtzSession.PositionDescriptions.MaximumIndex;
            ShowPrepositions = MaximumPositionIndex >= 0;

            // Preferences are applied to the session and the expanded state restored only when
            // TryGet succeeds; otherwise the session keeps its current preferences.
            if (preferencesManager.TryGet(PtzSession.SourceMarker, out PtzUserPreferences preferences,
                    PtzSession.DefaultUserPreferences)) {
                PtzSession.PtzUserPreferences = preferences;
                IsExpanded = preferences.IsControlsExpanded;
            }

            if (PtzSession.IsPrepositionListSupported)
            {
                // The task is not awaited, so Prepositions keeps its empty default until the fetch
                // completes, and the assignment runs on a thread-pool thread.
                Task.Run(async () =>
                {
                    var presets = await PtzSession.GetPrepositionsListAsync().ConfigureAwait(false);
                    // Only the name and index of each preset are kept for the selection list.
                    var selectablePresets =
                        presets.Select(p => new PresetDescription(p.Name, p.Index)).ToArray();
                    Prepositions = selectablePresets;
                    return (IReadOnlyCollection<PresetDescription>)selectablePresets;
                });
            }

            // Each command the joystick controller sends raises OnPtzCommandSend, which turns on
            // hidden mode like a hot key does.
            _joystickPtzController = new JoystickPtzController(PtzSession, joystick);
            _joystickPtzController.OnPtzCommandSend += OnPtzCommandSend;
        }
        
        /// <summary>
        /// The pending pan-tilt action is disposed first, and the handler is detached before the
        /// controller is disposed.
        /// </summary>
        protected override Task CloseAsync() {
            _panTiltAction?.Dispose();
            _joystickPtzController.OnPtzCommandSend -= OnPtzCommandSend;
            _joystickPtzController.Dispose();
            _ptzSessionDiagnosticWatching.Dispose();
            return base.CloseAsync();
        }

        private IPtzSession PtzSession { get; }

        public Command StopCommand { get; }

        public Command ZoomInStartCommand { get; }

        public Command ZoomOutStartCommand { get; }

        public Command FocusInStartCommand { get; }

        public Command FocusOutStartCommand { get; }

        public Command LeftStartCommand { get; }

        public Command RightStartCommand { get; }

        public Command UpStartCommand { get; }

        public Command DownStartCommand { get; }

        public Command TopLeftStartCommand { get; }

        public Command TopRightStartCommand { get; }

        public Command DownLeftStartCommand { get; }

        public Command DownRightStartCommand { get; }

        public Command AutoPanStartCommand { get; }

        public Command AutoPanStopCommand { get; }

        public Command SettingsCommand { get; }

        public Command<DragDeltaEventArgs> PanTiltCommand { get; }
        
        public Command GoToPositionCommand { get; }

        public bool IsZoomSupported => PtzSession.IsZoomSupported;

        public bool IsHorizontalPanSupported => PtzSession.IsHorizontalPanSupported;

        public bool IsVerticalPanSupported => PtzSession.IsVerticalPanSupported;

        public bool IsFocusSupported => PtzSession.IsFocusSupported;

        public bool IsAutoPanSupported => PtzSession.IsAutoPanSupported;

        /// <summary>
        /// Computed once in the constructor from the session's position range.
        /// </summary>
        public bool ShowPrepositions { get; }

        public int MinimumPositionIndex { get; }

        public int MaximumPositionIndex { get; }

        /// <summary>
        /// Null means no position has been entered; GoToPosition resets it to null after every
        /// call.
        /// </summary>
        public int? Position {
            get { return GetValue<int?>(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }

        /// <summary>
        /// Set to true by hot keys and joystick sends; nothing in this class sets it back to false.
        /// </summary>
        public bool IsHiddenMode {
            get { return GetValue<bool>(IsHiddenModeProperty); }
            private set { SetValue(IsHiddenModeProperty, value); }
        }

        public bool IsExpanded {
            get { return GetValue<bool>(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, value); }
        }

        public IReadOnlyList<IErrorDescriptor> DiagnosticMessages {
            get { return GetValue<IReadOnlyList<IErrorDescriptor>>(DiagnosticMessageProperty); }
            private set { SetValue(DiagnosticMessageProperty, value); }
        }

        public IReadOnlyCollection<PresetDescription> Prepositions {
            get { return GetValue<IReadOnlyCollection<PresetDescription>>(PrepositionsProperty); }

            private set { SetValue(PrepositionsProperty, value); }
        }

        public PresetDescription SelectedPreposition {
            get { return GetValue<PresetDescription>(SelectedPrepositionProperty); }
            set { SetValue(SelectedPrepositionProperty, value); }
        }

        /// <summary>
        /// Free text from the view; GoToPosition first matches it against preset names, then tries
        /// it as a preset number.
        /// </summary>
        public string SelectedPrepositionName {
            get { return GetValue<string>(SelectedPrepositionNameProperty); }
            set { SetValue(SelectedPrepositionNameProperty, value); }
        }

        public bool IsPrepositionNamesSupported => PtzSession.IsPrepositionListSupported;

        /// <summary>
        /// Lists the keys that start continuous motion (focus, zoom and the eight directions);
        /// tour, preset and expand keys are absent, so releasing them does not stop the camera.
        /// </summary>
        private static bool ShouldStopPTZ([NotNull] string command)
        {
            return command == HotKeys.PtzFocusPlus
                   || command == HotKeys.PtzFocusMinus
                   || command == HotKeys.PtzControlLeft
                   || command == HotKeys.PtzControlUp
                   || command == HotKeys.PtzControlDown
                   || command == HotKeys.PtzControlRight
                   || command == HotKeys.PtzControlDownLeft
                   || command == HotKeys.PtzControlDownRight
                   || command == HotKeys.PtzControlUpLeft
                   || command == HotKeys.PtzControlUpRight
                   || command == HotKeys.PtzMinus
                   || command == HotKeys.PtzPlus;
        }
        
        /// <summary>
        /// Each recognised key calls the session directly, without the capability checks the bound
        /// commands use, and then turns on hidden mode; unrecognised keys return before that.
        /// </summary>
        public void OnHotKeyPressed(HotKeyEventArgs e)
        {
            if (e.CommandName == HotKeys.PtzFocusPlus)
            {
                PtzSession.FocusIn();
            }
            else if (e.CommandName == HotKeys.PtzFocusMinus)
            {
                PtzSession.FocusOut();
            }
            else if (e.CommandName == HotKeys.PtzTourStart)
            {
                PtzSession.StartAutoPan();
            }
            else if (e.CommandName == HotKeys.PtzTourStop)
            {
                PtzSession.StopAutoPan();
            }
            else if (e.CommandName.Contains(HotKeys.PtzMoveToPreset))
            {
                int? preset = GetPresetNumber(e.CommandName);
                if (preset.HasValue)
                {
                    PtzSession.GoToPosition(preset.Value);
                }
            }
            else if (e.CommandName == HotKeys.PtzControlUp)
            {
                PtzSession.Up();
            }
            else if (e.CommandName == HotKeys.PtzControlDown)
            {
                PtzSession.Down();
            }
            else if (e.CommandName == HotKeys.PtzControlLeft)
            {
                PtzSession.Left();
            }
            else if (e.CommandName == HotKeys.PtzControlRight)
            {
                PtzSession.Right();
            }
            else if (e.CommandName == HotKeys.PtzPlus)
            {
                PtzSession.ZoomIn();
            }
            else if (e.CommandName == HotKeys.PtzMinus)
            {
                PtzSession.ZoomOut();
            }
            else if (e.CommandName == HotKeys.PtzControlUpLeft)
            {
                PtzSession.UpLeft();
            }
            else if (e.CommandName == HotKeys.PtzControlUpRight)
            {
                PtzSession.UpRight();
            }
            else if (e.CommandName == HotKeys.PtzControlDownLeft)
            {
                PtzSession.DownLeft();
            }
            else if (e.CommandName == HotKeys.PtzControlDownRight)
            {
                PtzSession.DownRight();
            }
            else if (e.CommandName == HotKeys.ExpandCell)
            {
                TurnOnHideMode();
            }
            else
            {
                return;
            }
            TurnOnHideMode();
        }
        
        /// <summary>
        /// Pairs with OnHotKeyPressed: motion started by a held key stops when the key is released.
        /// </summary>
        public void OnHotKeyReleased(HotKeyEventArgs e)
        {
            if (ShouldStopPTZ(e.CommandName))
            {
                PtzSession.Stop();
            }
        }
        
        /// <summary>
        /// Records the newest drag delta and schedules a delayed send only when none is pending;
        /// drags that arrive during the delay just replace the values the pending action will send.
        /// </summary>
        private void PanTilt([NotNull] DragDeltaEventArgs args)
        {
            var deltaX = (float)args.HorizontalChange;
            var deltaY = (float)args.VerticalChange;
            _positionX = deltaX;
            _positionY = deltaY;
            _isStopped = false;
            if (_panTiltAction == null)
            {
                // Compares this delta with the last one sent: from (0.10, 0.05) to (0.11, 0.06)
                // both differences are 0.01, below 0.02, giving the 400 ms delay; a jump to (0.50,
                // 0.05) gives 200 ms.
                var quick = Math.Abs(deltaX - _previousX) < 0.02f && Math.Abs(deltaY - _previousY) < 0.02f;

                _panTiltAction = new DelayedAction(
                    async () =>
                    {
                        // A StopCommand issued after the last drag cancels the send.
                        if (!_isStopped)
                        {
                            // Failures from PanTiltAsync are swallowed, and the previous delta is
                            // then left unchanged.
                            try
                            {
                                await PtzSession.PanTiltAsync(_positionX, _positionY);
                                _previousX = _positionX;
                                _previousY = _positionY;
                            }
                            catch (Exception)
                            {
                            }
                        }

                        // The action disposes itself and clears the field whether it sent, was
                        // stopped or failed, so the next drag can schedule a new one.
                        _panTiltAction.Dispose();
                        _panTiltAction = null;
                    },
                    TimeSpan.FromMilliseconds(quick ? 400 : 200));
                _panTiltAction.Invoke();
            }
        }
        
        /// <summary>
        /// Reads the integer after the first "_number_" in the command, so a command ending in
        /// "_number_12" gives 12; a missing marker or a suffix that is not an integer gives null.
        /// </summary>
        private static int? GetPresetNumber([NotNull] string presetCommand)
        {
            int index = presetCommand.IndexOf("_number_", StringComparison.Ordinal);
            if (index < 0)
            {
                return null;
            }

            if (int.TryParse(presetCommand.Substring(index + "_number_".Length), out var result))
            {
                return result;
            }

            return null;
        }
        
        /// <summary>
        /// With a preset list, the selected preset wins, then a preset whose name equals the typed
        /// text, then the text parsed as a number, so typing "7" with no preset named "7" goes to
        /// position 7; without a list the Position field is used.
        /// </summary>
        private void GoToPosition()
        {
            int? position;
            if (PtzSession.IsPrepositionListSupported)
            {
                PresetDescription contact =
                    SelectedPreposition ?? Prepositions.FirstOrDefault(p => p.Name == SelectedPrepositionName);
                position = contact?.Index;
                if (position == null && int.TryParse(SelectedPrepositionName, out int parsedPosition))
                {
                    position = parsedPosition;
                }
                // The selection is cleared whether or not a position was found, so each call
                // starts from an empty entry.
                SelectedPrepositionName = string.Empty;
                SelectedPreposition = null;
            }
            else
            {
                position = Position;
            }

            if (position != null)
            {
                PtzSession.GoToPosition(position.Value);
            }
            // Reset on both branches so the numeric entry is empty after each attempt.
            Position = null;
        }
        private void OnPtzCommandSend(object sender, EventArgs e)
        {
            TurnOnHideMode();
        }
        
        private void TurnOnHideMode()
        {
            IsHiddenMode = true;
        }

        /// <summary>
        /// Each change of IsExpanded is saved for this source, keeping the session's current
        /// pan-tilt and zoom speeds in the stored preferences.
        /// </summary>
        protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs args)
        {
            if (args.PropertyName == nameof(IsExpanded))
            {
                _preferencesManager.Set(PtzSession.SourceMarker, new PtzUserPreferences(
                        PtzSession.PtzUserPreferences.PanTiltSpeed,
                        PtzSession.PtzUserPreferences.ZoomSpeed,
                        IsExpanded),
                    PtzSession.DefaultUserPreferences);
            }

            base.OnPropertyChanged(args);
        }
    }
}
