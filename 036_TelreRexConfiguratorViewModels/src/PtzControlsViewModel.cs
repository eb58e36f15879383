/*
 * Drives a PTZ camera through one session object: each movement, zoom, focus and auto-pan command
 * forwards to the session, is enabled by the session's capability flags, and reports failures as
 * text through an error callback. Mouse-drag pan/tilt is throttled so that a burst of drag deltas
 * turns into one delayed session call carrying the latest delta. Preset commands work out a preset
 * index from the selected list entry, the typed name or the numeric Position field, then go to,
 * save or remove that preset and reload the list. The preset list loads in the background with the
 * lifetime's token, and the lifetime is disposed when the view model closes.
 */
using Catel.Data;
using Catel.MVVM;
using TelreRex.Configurator.SDK;
using TelreRex.Configurator.SDK.Helpers;
using TelreRex.Configurator.SDK.Models.Channels;
using TelreRex.Configurator.SDK.Models.Channels.Settings;
using TelreRex.Configurator.SDK.Services;
using TelreRex.ConfiguratorCore.Services;
using TelreRex.UICommon;
using TelreRex.UICommon.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Controls.Primitives;

namespace TelreRex.Configurator.ViewModels
{
    /// <summary>
    ///     Вью-модель элемента управления камерой ptz
    /// </summary>
    public class PtzControlsViewModel : ViewModelBase
    {

        #region Fields
        private readonly IVideoChannel _channel;

        /// <summary>
        /// Session that every command acts on; all capability flags below read straight from it.
        /// </summary>
        private readonly ptz.IPTZSession _ptzSession;

        /// <summary>
        /// Callback that receives user-facing error text whenever a session call or a preset list
        /// load fails.
        /// </summary>
        private readonly Action<string> _addError;

        /// <summary>
        /// Key used in the constructor to look up stored user PTZ preferences for this channel.
        /// </summary>
        private readonly ChannelMarker _channelMarker;

        private readonly PtzUserPreferencesManager _preferencesManager;

        private readonly ITraceSystem _traceSystem;

        /// <summary>
        /// Its token is passed to every background preset list load; it is disposed in CloseAsync.
        /// </summary>
        private readonly Lifetime _lifetime;

        /// <summary>
        /// Latest drag deltas; a pending pan/tilt reads them only when it fires, so deltas arriving
        /// during the delay replace earlier ones.
        /// </summary>
        private float _positionX;

        private float _positionY;

        /// <summary>
        /// Deltas of the last pan/tilt the session accepted, used to pick the delay for the next
        /// burst.
        /// </summary>
        private float _previousX;

        private float _previousY;

        /// <summary>
        /// Set by StopCommand and cleared by each drag, so a stop issued while a pan/tilt is
        /// pending keeps that pan/tilt from being sent.
        /// </summary>
        private bool _isStopped;

        /// <summary>
        /// Non-null while a pan/tilt is pending; drags in that time only update the stored deltas.
        /// </summary>
        private DelayedAction _panTiltAction;

        #endregion

        #region Commands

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

        public Command<DragDeltaEventArgs> PanTiltCommand { get; }

        public Command GoToPositionCommand { get; }

        public Command SavePositionCommand { get; }

        public Command RemovePositionCommand { get; }

        public Command SettingsCommand { get; }

        #endregion

        #region Properties

        public bool IsZoomSupported => _ptzSession.IsZoomSupported;

        public bool IsHorizontalPanSupported => _ptzSession.IsHorizontalPanSupported;

        public bool IsVerticalPanSupported => _ptzSession.IsVerticalPanSupported;

        public bool IsFocusSupported => _ptzSession.IsFocusSupported;

        public bool IsAutoPanSupported => _ptzSession.IsAutoPanSupported;

        public bool IsPrepositionNamesSupported => _ptzSession.IsPrepositionNamesSupported;

        public bool IsRemoveCurrentPositionSupported => _ptzSession.IsRemoveCurrentPositionSupported;

        public static readonly PropertyData IsPrepositionEditingProperty = RegisterProperty(nameof(IsPrepositionEditing), typeof(bool), false);
        /// <summary>
        /// When true, both save and remove are disabled.
        /// </summary>
        public bool IsPrepositionEditing
        {
            get => GetValue<bool>(IsPrepositionEditingProperty);
            private set => SetValue(IsPrepositionEditingProperty, value);
        }

        /// <summary>
        /// Derived in the constructor from MaximumPositionIndex; with the fixed bound of 99 it is
        /// always true.
        /// </summary>
        public bool ShowPrepositions { get; }

        public int MinimumPositionIndex { get; }

        public int MaximumPositionIndex { get; }

        public static readonly PropertyData PositionProperty = RegisterProperty(nameof(Position), typeof(int?), null);
        /// <summary>
        /// Preset number used only when the session does not support preset names.
        /// </summary>
        public int? Position
        {
            get => GetValue<int?>(PositionProperty);
            set => SetValue(PositionProperty, value);
        }

        public static readonly PropertyData IsHiddenModeProperty = RegisterProperty(nameof(IsHiddenMode), typeof(bool), false);
        public bool IsHiddenMode
        {
            get => GetValue<bool>(IsHiddenModeProperty);
            private set => SetValue(IsHiddenModeProperty, value);
        }

        public static readonly PropertyData IsExpandedProperty = RegisterProperty(nameof(IsExpanded), typeof(bool), false);
        public bool IsExpanded
        {
            get => GetValue<bool>(IsExpandedProperty);
            set => SetValue(IsExpandedProperty, value);
        }

        public static readonly PropertyData DiagnosticMessageProperty = RegisterProperty(nameof(DiagnosticMessages), typeof(IReadOnlyList<string>), Array.Empty<string>());
        public IReadOnlyList<string> DiagnosticMessages
        {
            get => GetValue<IReadOnlyList<string>>(DiagnosticMessageProperty);
            private set => SetValue(DiagnosticMessageProperty, value);
        }

        public static readonly PropertyData PrepositionsProperty = RegisterProperty(nameof(Prepositions), typeof(IReadOnlyCollection<PresetDescription>), Array.Empty<PresetDescription>());
        /// <summary>
        /// Replaced as a whole by each list load and searched by exact name when resolving a
        /// preset.
        /// </summary>
        public IReadOnlyCollection<PresetDescription> Prepositions
        {
            get => GetValue<IReadOnlyCollection<PresetDescription>>(PrepositionsProperty);
            private set => SetValue(PrepositionsProperty, value);
        }

        public static readonly PropertyData SelectedPrepositionProperty = RegisterProperty(nameof(SelectedPreposition), typeof(PresetDescription), null);
        /// <summary>
        /// First source of the preset index; cleared after every preset action on the
        /// name-supporting path.
        /// </summary>
        public PresetDescription SelectedPreposition
        {
            get => GetValue<PresetDescription>(SelectedPrepositionProperty);
            set => SetValue(SelectedPrepositionProperty, value);
        }

        public static readonly PropertyData SelectedPrepositionNameProperty = RegisterProperty(nameof(SelectedPrepositionName), typeof(string), null);
        /// <summary>
        /// Typed preset name: matched against list names, parsed as a number if no match, and
        /// validated in CanSavePosition.
        /// </summary>
        public string SelectedPrepositionName
        {
            get => GetValue<string>(SelectedPrepositionNameProperty);
            set => SetValue(SelectedPrepositionNameProperty, value);
        }

        public static readonly PropertyData PrepositionErrorProperty = RegisterProperty(nameof(PrepositionError), typeof(string), null);
        public string PrepositionError
        {
            get => GetValue<string>(PrepositionErrorProperty);
            private set => SetValue(PrepositionErrorProperty, value);
        }

        #endregion

        #region Events
        /// <summary>
        /// Raised by SettingsCommand; subscribers are expected to open the settings dialog.
        /// </summary>
        public event EventHandler SettingsDialogInvoked;
        #endregion

        /// <summary>
        /// Channel, session, error callback, marker and preferences manager are required;
        /// traceSystem is stored without a null check.
        /// </summary>
        public PtzControlsViewModel(ConstructorArgs args, PtzUserPreferencesManager preferencesManager, ITraceSystem traceSystem)
        {
            if (args == null)
                throw new ArgumentNullException(nameof(args));

            _channel = args.Channel ?? throw new ArgumentNullException("Channel");
            _ptzSession = args.Session ?? throw new ArgumentNullException("Session");
            _addError = args.AddError ?? throw new ArgumentNullException("AddError");
            _channelMarker = args.ChannelMarker ?? throw new ArgumentNullException("ChannelMarker");
            _preferencesManager = preferencesManager ?? throw new ArgumentNullException(nameof(preferencesManager));
            _traceSystem = traceSystem;
            _lifetime = new Lifetime();

            // Marks the stop before calling the session so a pending drag pan/tilt does not move
            // the camera again; unlike the other commands it does not go through Try.
            StopCommand = new Command(() =>
            {
                _isStopped = true;
                _ptzSession.Stop();
            });

            // Each start command runs through Try, and its CanExecute reflects the matching
            // session capability.
            ZoomInStartCommand = new Command(() => Try(() => _ptzSession.ZoomIn()),
                () => IsZoomSupported);

            ZoomOutStartCommand = new Command(() => Try(() => _ptzSession.ZoomOut()),
                () => IsZoomSupported);

            FocusInStartCommand = new Command(() => Try(() => _ptzSession.FocusIn()),
                () => IsFocusSupported);

            FocusOutStartCommand = new Command(() => Try(() => _ptzSession.FocusOut()),
                () => IsFocusSupported);

            LeftStartCommand = new Command(() => Try(() => _ptzSession.Left()),
                () => IsHorizontalPanSupported);

            RightStartCommand = new Command(() => Try(() => _ptzSession.Right()),
                () => IsHorizontalPanSupported);

            UpStartCommand = new Command(() => Try(() => _ptzSession.Up()),
                () => IsVerticalPanSupported);

            DownStartCommand = new Command(() => Try(() => _ptzSession.Down()),
                () => IsVerticalPanSupported);

            // Diagonal moves need both horizontal and vertical pan support.
            TopLeftStartCommand = new Command(() => Try(() => _ptzSession.UpLeft()),
                () => IsHorizontalPanSupported && IsVerticalPanSupported);

            TopRightStartCommand = new Command(() => Try(() => _ptzSession.UpRight()),
                () => IsHorizontalPanSupported && IsVerticalPanSupported);

            DownLeftStartCommand = new Command(() => Try(() => _ptzSession.DownLeft()),
                () => IsHorizontalPanSupported && IsVerticalPanSupported);

            DownRightStartCommand = new Command(() => Try(() => _ptzSession.DownRight()),
                () => IsHorizontalPanSupported && IsVerticalPanSupported);

            AutoPanStartCommand = new Command(() => Try(() => _ptzSession.AutoPan(true)),
                    () => IsAutoPanSupported);

            AutoPanStopCommand = new Command(() => Try(() => _ptzSession.AutoPan(false)),
                    () => IsAutoPanSupported);

            PanTiltCommand = new Command<DragDeltaEventArgs>(PanTilt);

            // No CanExecute: if no preset index can be resolved, nothing is sent to the camera.
            GoToPositionCommand = new Command(() => Try(GoToPosition));

            SavePositionCommand = new Command(() => Try(SavePosition), CanSavePosition);

            RemovePositionCommand = new Command(() => Try(RemovePosition), CanRemovePosition);

            SettingsCommand = new Command(() => SettingsDialogInvoked?.Invoke(this, EventArgs.Empty));

            // The list is only shown when the upper bound is non-negative; 1 to 99 gives a shown
            // list.
            MinimumPositionIndex = 1;
            MaximumPositionIndex = 99;
            ShowPrepositions = MaximumPositionIndex >= 0;

            // Fire-and-forget initial load, only when the camera exposes preset names.
            if (_ptzSession.IsPrepositionNamesSupported)
            {
                _ = Task.Run(UpdatePrepositionList, _lifetime.Token);
            }

            // Stored preferences for this channel, if any, are applied to the session once at
            // creation.
            if (_preferencesManager.TryGetIpPtz(_channelMarker, out var userPreferences))
            {
                _ptzSession.Apply(userPreferences);
            }
        }

        protected override Task CloseAsync()
        {
            // Disposed before the base close so later list loads get a disposed lifetime's token.
            _lifetime.Dispose();

            return base.CloseAsync();
        }

        private async Task UpdatePrepositionList()
        {
            try
            {
                // ConfigureAwait(false) lets the continuation, and so the Prepositions assignment,
                // run off the calling thread.
                var presets = await _ptzSession.GetPrepositionsNames().ConfigureAwait(false);
                Prepositions = presets.Select(p => new PresetDescription(p.Name, p.Id)).ToArray();
            }
            catch (OperationCanceledException)
            {
                // A cancelled load is reported as a server timeout rather than the exception text.
                _addError(Localization.GetSettingError + ": " + Localization.ServerTimeoutError);
            }
            catch (Exception ex)
            {
                _addError(ex.Message);
            }
        }

        /// <summary>
        /// async void, so a command returns before the session call finishes; every failure ends
        /// here and goes to _addError instead of reaching the caller.
        /// </summary>
        private async void Try(Func<Task> action)
        {
            try
            {
                await action().ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                _addError(Localization.GetSettingError + ": " + Localization.ServerTimeoutError);
            }
            catch (Exception ex)
            {
                _addError(ex.Message);
            }
        }

        /// <summary>
        /// Trailing throttle: the first drag of a burst schedules one delayed session call, and
        /// later drags only overwrite the stored deltas. Example: previous send (0, 0), first delta
        /// (0.01, 0.01) is a small move and waits 400 ms; a first delta of (0.5, 0) waits 200 ms.
        /// </summary>
        private void PanTilt(DragDeltaEventArgs args)
        {
            float x = (float)args.HorizontalChange;
            float y = (float)args.VerticalChange;

            _positionX = x;
            _positionY = y;
            _isStopped = false;

            if (_panTiltAction is null)
            {
                // The delay is chosen once per burst, from the first delta against the last sent
                // one; both axes must differ by less than 0.02.
                bool isSmallMove = Math.Abs(x - _previousX) < 0.02f && Math.Abs(y - _previousY) < 0.02f;
                _panTiltAction = new DelayedAction(async () =>
                {
                    if (_isStopped == false)
                    {
                        try
                        {
                            // Sends whatever deltas are stored when the delay ends, not the ones
                            // that started the burst.
                            await _ptzSession.PanTiltAsync(_positionX, _positionY);
                            // Previous deltas are updated only after a successful call; session
                            // errors here are swallowed, not reported.
                            _previousX = _positionX;
                            _previousY = _positionY;
                        }
                        catch (Exception)
                        {

                        }
                    }

                    // Runs whether or not a call was sent, so the next drag schedules a fresh
                    // action.
                    _panTiltAction.Dispose();
                    _panTiltAction = null;
                }, TimeSpan.FromMilliseconds(isSmallMove ? 400 : 200));

                _panTiltAction.Invoke();
            }
        }

        private async Task GoToPosition()
        {
            await DoActionWithCurrentPosition(_ptzSession.GoToPosition);
        }

        private async Task SavePosition()
        {
            // The camera stores its current position under the preset that the name box or the
            // position field gives; the list is read again afterwards.
            if (await DoActionWithCurrentPosition(_ptzSession.SaveCurrentPosition))
            {
                // The list is reloaded only when a preset index was resolved and the save
                // finished.
                UpdatePrepositions();
            }
        }

        /// <summary>
        /// Allows only Latin letters, digits and spaces, and sets PrepositionError on every
        /// evaluation. Example: "Gate 2" passes; "Gate-2" sets the error because of '-'; an empty
        /// name sets no error but still disables the command.
        /// </summary>
        private bool CanSavePosition()
        {
            var errorRegex = new Regex("[^A-Za-z0-9 ]");
            bool containsError = errorRegex.IsMatch(SelectedPrepositionName ?? string.Empty);

            PrepositionError = containsError ? Localization.StringFieldContainsNonLatinOrNonNumberOrNonSpaceSymbols : string.Empty;

            return !string.IsNullOrEmpty(SelectedPrepositionName) && !containsError && !IsPrepositionEditing;
        }

        /// <summary>
        /// Public so other code can ask for a reload; does nothing when preset names are
        /// unsupported.
        /// </summary>
        public void UpdatePrepositions()
        {
            if (_ptzSession.IsPrepositionNamesSupported)
            {
                _ = Task.Run(UpdatePrepositionList, _lifetime.Token);
            }
        }

        private async Task RemovePosition()
        {
            if (await DoActionWithCurrentPosition(_ptzSession.RemoveCurrentPosition))
            {
                UpdatePrepositions();
            }
        }

        private bool CanRemovePosition()
        {
            // Needs a list selection, so removal never resolves a preset from typed text alone.
            return SelectedPreposition != null && !IsPrepositionEditing;
        }

        /// <summary>
        /// Resolves a preset index, awaits the action with it and returns true, or returns false
        /// when none resolves. With names supported the order is: SelectedPreposition, a list entry
        /// whose name equals the typed text, then the text parsed as a number. Example: no
        /// selection and text "7" matching no name gives 7; text "Gate" matching an entry uses that
        /// entry's Index.
        /// </summary>
        private async Task<bool> DoActionWithCurrentPosition(Func<int, Task> action)
        {
            if (_ptzSession.IsPrepositionNamesSupported)
            {
                var preposition = SelectedPreposition ?? Prepositions.FirstOrDefault(p => p.Name == SelectedPrepositionName);
                int? selectedPositionIndex = preposition?.Index;
                if (selectedPositionIndex is null && int.TryParse(SelectedPrepositionName, out int index))
                {
                    selectedPositionIndex = index;
                }

                // Selection and typed name are cleared before the action, even when no index was
                // found.
                SelectedPrepositionName = string.Empty;
                SelectedPreposition = null;

                if (!selectedPositionIndex.HasValue)
                {
                    return false;
                }

                await action(selectedPositionIndex.Value);
                return true;
            }

            // Without name support the Position field is the only source, and nothing is cleared.
            var position = Position;
            if (!position.HasValue)
            {
                return false;
            }

            await action(position.Value);
            return true;
        }

        /// <summary>
        /// Bundles the per-channel inputs; null checks happen in the view model constructor, not
        /// here.
        /// </summary>
        public class ConstructorArgs
        {
            public ConstructorArgs(
                IVideoChannel channel,
                ChannelMarker channelMarker,
                ptz.IPTZSession session,
                Action<string> addError)
            {
                Channel = channel;
                ChannelMarker = channelMarker;
                Session = session;
                AddError = addError;
            }

            public IVideoChannel Channel { get; }
            public ChannelMarker ChannelMarker { get; }
            public ptz.IPTZSession Session { get; }
            public Action<string> AddError { get; }
        }
    }
}
