using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Input;
using TelreRex.Client.Helpers;
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models
{
    public static class HotKeys
    {
        /// <summary>
        /// Turns a PascalCase member name into lower snake case, e.g. "PtzControlUp" becomes
        /// "ptz_control_up"; an empty input gives an empty string.
        /// </summary>
        public static string ToName(string propertyName) => propertyName
            .Aggregate(string.Empty, (current, character) => current + (current.Length > 0 && char.IsUpper(character) ? "_" : "") + char.ToLower(character));

        public static string CellPtzModeSwitch { get; } = ToName(nameof(CellPtzModeSwitch));
        public static string PtzControlUp { get; } = ToName(nameof(PtzControlUp));
        public static string PtzControlDown { get; } = ToName(nameof(PtzControlDown));
        public static string PtzControlLeft { get; } = ToName(nameof(PtzControlLeft));
        public static string PtzControlRight { get; } = ToName(nameof(PtzControlRight));
        public static string PtzControlUpLeft { get; } = ToName(nameof(PtzControlUpLeft));
        public static string PtzControlUpRight { get; } = ToName(nameof(PtzControlUpRight));
        public static string PtzControlDownLeft { get; } = ToName(nameof(PtzControlDownLeft));
        public static string PtzControlDownRight { get; } = ToName(nameof(PtzControlDownRight));
        public static string PtzPlus { get; } = ToName(nameof(PtzPlus));
        public static string PtzMinus { get; } = ToName(nameof(PtzMinus));
        public static string PtzFocusPlus { get; } = ToName(nameof(PtzFocusPlus));
        public static string PtzFocusMinus { get; } = ToName(nameof(PtzFocusMinus));
        public static string PtzTourStart { get; } = ToName(nameof(PtzTourStart));
        public static string PtzTourStop { get; } = ToName(nameof(PtzTourStop));
        /// <summary>
        /// The literal keeps the "_number_" part, giving "ptz_move_to_preset_number_", which is not
        /// what nameof would give.
        /// </summary>
        public static string PtzMoveToPreset { get; } = ToName("PtzMoveToPreset_number_");
        public static string ExpandCell { get; } = ToName(nameof(ExpandCell));
        public static string NextFavorite { get; } = ToName(nameof(NextFavorite));
        public static string PreviouslyFavorite { get; } = ToName(nameof(PreviouslyFavorite));
        public static string NextScreen { get; } = ToName(nameof(NextScreen));
        public static string PreviousScreen { get; } = ToName(nameof(PreviousScreen));
        public static string ShowAboutWindow { get; } = ToName(nameof(ShowAboutWindow));
        public static string ArchiveRealTime { get; } = ToName(nameof(ArchiveRealTime));
        public static string PlayStopForwardVideo { get; } = ToName(nameof(PlayStopForwardVideo));
        public static string PlayStopBackwardVideo { get; } = ToName(nameof(PlayStopBackwardVideo));
        public static string NextSpeed { get; } = ToName(nameof(NextSpeed));
        public static string PreviousSpeed { get; } = ToName(nameof(PreviousSpeed));
        public static string ScreenShot { get; } = ToName(nameof(ScreenShot));
        public static string PlayStopSound { get; } = ToName(nameof(PlayStopSound));

        public static string CloseBackgroundTaskWindow { get; } = ToName(nameof(CloseBackgroundTaskWindow));

        public static string NextWidget { get; } = ToName(nameof(NextWidget));
        public static string PreviousWidget { get; } = ToName(nameof(PreviousWidget));

        public static string UserEventRun { get; } = ToName(nameof(UserEventRun));

    }

    /// <summary>
    /// Keeps the user's hotkey bindings, loaded from the "HotKeys" settings section and written
    /// back just before each settings save.
    /// </summary>
    public class HotKeysMapService : IHotKeysMapService, IDisposable
    {
        private readonly HotKeysMap _keysMap;
        private const string HotKeysSectionName = "HotKeys";

        public ReadOnlyObservableCollection<HotKeyBinding> HotKeys { get; }
        private ISettingsStorage SettingsStorage { get; }

        private readonly object _hotKeysCollectionLocker = new object();

        public HotKeysMapService(IUserSettingsStorage settingsStorage)
        {
            SettingsStorage = settingsStorage ?? throw new ArgumentNullException(nameof(settingsStorage));
            // HotKeysMap.Default is passed as the fallback for when the section cannot be read.
            _keysMap = settingsStorage.Deserialize(HotKeysSectionName, HotKeysMap.Default);
            HotKeys = new ReadOnlyObservableCollection<HotKeyBinding>(_keysMap.HotKeys);

            // Dispose must run to detach this handler, otherwise the storage keeps this service
            // alive.
            this.SettingsStorage.BeforeSave += Settings_BeforeSave;
        }

  
        public void AddHotKey(HotKeyBinding hotKeyBinding)
        {
            lock (_hotKeysCollectionLocker)
            {
                _keysMap.HotKeys.Add(hotKeyBinding);
            }
        }

        public void RemoveHotKey(HotKeyBinding hotKeyBinding)
        {
            lock (_hotKeysCollectionLocker)
            {
                _keysMap.HotKeys.Remove(hotKeyBinding);

            }
        }

        public IReadOnlyList<HotKeyBinding> FindBindings(string hotKey)
        {
            IReadOnlyList<HotKeyBinding> keysCopy;
            lock (_hotKeysCollectionLocker)
            {
                // Takes a snapshot under the lock so the filtering below runs without holding it.
                keysCopy = _keysMap.HotKeys.ToArray();
            }

            return keysCopy.Where(binding => binding.HotKey == hotKey)
                .ToArray();
        }

        /// <summary>
        /// Drops every ordinary keyboard binding but keeps joystick and user-event bindings, then
        /// appends the defaults.
        /// </summary>
        public void SetDefaultKeys()
        {
            lock (_hotKeysCollectionLocker)
            {
                for (var i = 0; i < _keysMap.HotKeys.Count; i++)
                {
                    if (!(_keysMap.HotKeys[i].IsJoyStickKey ||
                          _keysMap.HotKeys[i] is UserEventHotKeyBinding))
                    {

                        // The index steps back after RemoveAt so the element that slides into slot
                        // i is still checked.
                        _keysMap.HotKeys.RemoveAt(i--);
                    }
                }
                // Default() also starts from the static Escape binding, so that binding is added
                // again here.
                foreach (var hotKey in HotKeysMap.Default().HotKeys)
                {
                    _keysMap.HotKeys.Add(hotKey);
                }
            }
        }

        private void Settings_BeforeSave(object sender, EventArgs e)
        {
            lock (_hotKeysCollectionLocker)
            {
                // Refreshes the serialized list from the live collection first, or the older
                // contents would be written.
                _keysMap.UpdateHotKeysForSave();
                SettingsStorage.Serialize(_keysMap, HotKeysSectionName);
            }
        }

        public void Dispose() => SettingsStorage.BeforeSave -= Settings_BeforeSave;
    }

    [DataContract(Namespace = "")]
    public class HotKeysMap
    {
        /// <summary>
        /// The live collection is not serialized; only _hotKeysForSave is, under the name
        /// "HotKeys".
        /// </summary>
        [IgnoreDataMember] public ObservableCollection<HotKeyBinding> HotKeys { get; private set; }

        [DataMember(Name = "HotKeys")] private List<HotKeyBinding> _hotKeysForSave = new List<HotKeyBinding>();

        public HotKeysMap()
        {
            HotKeys = new ObservableCollection<HotKeyBinding>(AllKeys);
        }

        public void UpdateHotKeysForSave()
        {
            // Bindings missing a command or a key, and the static bindings, are left out, so the
            // static ones are never stored and are added back on load.
            _hotKeysForSave = HotKeys.Where(binding => !string.IsNullOrWhiteSpace(binding.CommandName))
                .Where(binding => !string.IsNullOrWhiteSpace(binding.HotKey))
                .Except(StaticHotKeys)
                .ToList();
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext streamingContext)
        {
            // With no saved list the defaults are used, so a missing section still yields working
            // keys.
            if (_hotKeysForSave == null)
            {
                _hotKeysForSave = new List<HotKeyBinding>(GetDefault());
            }
            // The collection is rebuilt after deserialization because the constructor does not run
            // on that path.
            HotKeys = new ObservableCollection<HotKeyBinding>(AllKeys);
        }

        /// <summary>
        /// Union uses the bindings' own equality to drop duplicates.
        /// </summary>
        private IEnumerable<HotKeyBinding> AllKeys => _hotKeysForSave
            .Union(StaticHotKeys);

        public static HotKeysMap Default()
        {
            var map = new HotKeysMap();
            foreach (var defaultHotKey in GetDefault())
            {
                map.HotKeys.Add(defaultHotKey);
            }

            return map;
        }

        private static IEnumerable<HotKeyBinding> GetDefault()
        {
            yield return new HotKeyBinding { HotKey = HotKeyCommandsConverter.GetKeyboardKeyName(Key.NumPad0), CommandName = TelreRex.Client.Models.HotKeys.PtzTourStart , IsJoyStickKey = false};
            yield return new HotKeyBinding { HotKey = HotKeyCommandsConverter.GetKeyboardKeyName(Key.Decimal), CommandName = TelreRex.Client.Models.HotKeys.PtzTourStop, IsJoyStickKey = false };

            yield return new HotKeyBinding { HotKey = HotKeyCommandsConverter.GetKeyboardKeyName(Key.NumPad1), CommandName = TelreRex.Client.Models.HotKeys.PtzControlDownLeft, IsJoyStickKey = false };
            yield return new HotKeyBinding { HotKey = HotKeyCommandsConverter.GetKeyboardKeyName(Key.NumPad2), CommandName = TelreRex.Client.Models.HotKeys.PtzControlDown , IsJoyStickKey = false };
            yield return new HotKeyBinding { HotKey = HotKeyCommandsConverter.GetKeyboardKeyName(Key.NumPad3), CommandName = TelreRex.Client.Models.HotKeys.PtzControlDownRight, IsJoyStickKey = false };
            yield return new HotKeyBinding { HotKey = HotKeyCommandsConverter.GetKeyboardKeyName(Key.NumPad4), CommandName = TelreRex.Client.Models.HotKeys.PtzControlLeft, IsJoyStickKey = false };
            yield return new HotKeyBinding { HotKey = HotKeyCommandsConverter.GetKeyboardKeyName(Key.NumPad5), CommandName = TelreRex.Client.Models.HotKeys.CellPtzModeSwitch, IsJoyStickKey = false };
            yield return new HotKeyBinding { HotKey = HotKeyCommandsConverter.GetKeyboardKeyName(Key.NumPad6), CommandName = TelreRex.Client.Models.HotKeys.PtzControlRight, IsJoyStickKey = false };
            yield return new HotKeyBinding { HotKey = HotKeyCommandsConverter.GetKeyboardKeyName(Key.NumPad7), CommandName = TelreRex.Client.Models.HotKeys.PtzControlUpLeft, IsJoyStickKey = false };
            // IsJoyStickKey is not set here, so it keeps the bool default of false like the
            // others.
            yield return new HotKeyBinding { HotKey = HotKeyCommandsConverter.GetKeyboardKeyName(Key.NumPad8), CommandName = TelreRex.Client.Models.HotKeys.PtzControlUp };
            yield return new HotKeyBinding { HotKey = HotKeyCommandsConverter.GetKeyboardKeyName(Key.NumPad9), CommandName = TelreRex.Client.Models.HotKeys.PtzControlUpRight, IsJoyStickKey = false };

            yield return new HotKeyBinding { HotKey = HotKeyCommandsConverter.GetKeyboardKeyName(Key.Enter), CommandName = TelreRex.Client.Models.HotKeys.ExpandCell, IsJoyStickKey = false };
            yield return new HotKeyBinding { HotKey = HotKeyCommandsConverter.GetKeyboardKeyName(Key.Add), CommandName = TelreRex.Client.Models.HotKeys.PtzPlus, IsJoyStickKey = false };
            yield return new HotKeyBinding { HotKey = HotKeyCommandsConverter.GetKeyboardKeyName(Key.Subtract), CommandName = TelreRex.Client.Models.HotKeys.PtzMinus, IsJoyStickKey = false };
            yield return new HotKeyBinding { HotKey = HotKeyCommandsConverter.GetKeyboardKeyName(Key.Multiply), CommandName = TelreRex.Client.Models.HotKeys.PtzFocusPlus, IsJoyStickKey = false };
            yield return new HotKeyBinding { HotKey = HotKeyCommandsConverter.GetKeyboardKeyName(Key.Divide), CommandName = TelreRex.Client.Models.HotKeys.PtzFocusMinus, IsJoyStickKey = false };
            yield return new HotKeyBinding { HotKey = HotKeyCommandsConverter.GetKeyboardKeyName(Key.F1), CommandName = TelreRex.Client.Models.HotKeys.ShowAboutWindow, IsJoyStickKey = false};
        }

        /// <summary>
        /// Always merged in on load and always removed before save, so the user cannot drop these
        /// bindings.
        /// </summary>
        private static IEnumerable<HotKeyBinding> StaticHotKeys { get; } = new[]
        {
            new HotKeyBinding {HotKey = HotKeyCommandsConverter.GetKeyboardKeyName(Key.Escape), CommandName = TelreRex.Client.Models.HotKeys.CloseBackgroundTaskWindow , IsJoyStickKey = false},
        };
    }

    /// <summary>
    /// The private fields carry the DataMember names, so renaming a property does not change the
    /// stored form.
    /// </summary>
    public class HotKeyBinding : NotifyObject
    {
        [DataMember(Name = "HotKey")]
        private string _hotKey;

        [DataMember(Name = "CommandName")]
        private string _commandName;

        [DataMember(Name = "IsJoyStickKey")]
        private bool _isJoyStickKey;

        public string HotKey
        {
            get => _hotKey;
            set => SetProperty(ref _hotKey, value);
        }

        public string CommandName
        {
            get => _commandName;
            set => SetProperty(ref _commandName, value);
        }

        public bool IsJoyStickKey
        {
            get => _isJoyStickKey;
            set => SetProperty(ref _isJoyStickKey, value);
        }
    }

    /// <summary>
    /// Bindings of this type survive SetDefaultKeys.
    /// </summary>
    public class UserEventHotKeyBinding : HotKeyBinding
    {
        [DataMember(Name = "TargetServerUuid")]
        private string _targetServerUuid;

        [DataMember(Name = "UserEventId")]
        private int _userEventId;

        [DataMember(Name = "TargetServerName")]
        private string _targetServerName;

        [DataMember(Name = "UserEventName")]
        private string _userEventName;

        public string TargetServerUuid
        {
            get => _targetServerUuid;
            set => SetProperty(ref _targetServerUuid, value);
        }

        public int UserEventId
        {
            get => _userEventId;
            set => SetProperty(ref _userEventId, value);
        }

        public string TargetServerName
        {
            get => _targetServerName;
            set => SetProperty(ref _targetServerName, value);
        }

        public string UserEventName
        {
            get => _userEventName;
            set => SetProperty(ref _userEventName, value);
        }
    }
}
