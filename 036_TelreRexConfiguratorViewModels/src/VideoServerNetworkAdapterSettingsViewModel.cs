/*
 * Presents a video server network adapter's settings as one AdapterMode choice plus address
 * fields, and keeps that choice in step with the model's IsEnabled and IsDHCPEnabled flags in both
 * directions. A Mode change is written into the model by UpdateModelMode, and a change of either
 * flag in the model recomputes Mode through UpdateMode. Ip, Mask and Gateway map to the adapter
 * model, while Port maps to a second, optional model, NetworkSettings, which is set only by the
 * three-argument ConstructorArgs. When IsDisconnected turns true, a one-shot timer closes the mode
 * drop-down after nine seconds. Address fields are validated only in Manual mode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Timers;
using Timer = System.Timers.Timer;
using Catel.Data;
using Catel.MVVM;
using TelreRex.Configurator.SDK;
using TelreRex.Configurator.SDK.Models;
using TelreRex.Configurator.SDK.Models.Servers;

namespace TelreRex.Configurator.ViewModels
{
    public class VideoServerNetworkAdapterSettingsViewModel : ViewModelBase
    {
        /// <summary>
        /// The two-argument constructor leaves NetworkSettingsForPort null, which makes
        /// IsPortSupported false.
        /// </summary>
        public class ConstructorArgs
        {
            public VideoServerNetworkAdapterSettings AdapterSettings { get; }

            public bool CanBeDisabled { get; }

            /// <summary>
            /// Интерфейс, из которого будет браться порт и присваиваться свойству Port
            /// </summary>
            public INetworkSettings NetworkSettingsForPort { get; }

            public ConstructorArgs(VideoServerNetworkAdapterSettings adapterSettings, bool canBeDisabled) {
                AdapterSettings = adapterSettings;
                CanBeDisabled = canBeDisabled;
            }

            public ConstructorArgs(VideoServerNetworkAdapterSettings adapterSettings, bool canBeDisabled, INetworkSettings networkSettingsForPort) {
                AdapterSettings = adapterSettings;
                CanBeDisabled = canBeDisabled;
                NetworkSettingsForPort = networkSettingsForPort;
            }
        }

        /// <summary>
        /// Holds the current drop-down timer. SetTimer replaces it on each disconnect, and
        /// CloseDropDown stops and disposes it once it fires.
        /// </summary>
        private Timer _timer;

        /// <summary>
        /// Read straight from Model on each access rather than registered as a property, so no
        /// change notification is raised for it.
        /// </summary>
        public bool IsInstalled => Model.IsInstalled;

        public static PropertyData AdapterModeComboBoxIsOpenProperty = RegisterProperty<VideoServerNetworkAdapterSettingsViewModel, bool>(x => x.AdapterModeComboBoxIsOpen);

        public bool AdapterModeComboBoxIsOpen {
            get => GetValue<bool>(AdapterModeComboBoxIsOpenProperty);
            set => SetValue(AdapterModeComboBoxIsOpenProperty, value);
        }
        public static readonly PropertyData IsDisconnectedProperty = RegisterProperty<VideoServerNetworkAdapterSettingsViewModel, bool>(x => x.IsDisconnected);
        public bool IsDisconnected {
            get => GetValue<bool>(IsDisconnectedProperty);
            set => SetValue(IsDisconnectedProperty, value);
        }

        public static readonly PropertyData IsLowSpeedProperty = RegisterProperty<VideoServerNetworkAdapterSettingsViewModel, bool>(x => x.IsLowSpeed);
        public bool IsLowSpeed {
            get => GetValue<bool>(IsLowSpeedProperty);
            set => SetValue(IsLowSpeedProperty, value);
        }

        public static readonly PropertyData IsDHCPAddressReceivingProperty = RegisterProperty<VideoServerNetworkAdapterSettingsViewModel, bool>(x => x.IsDHCPAddressReceiving);
        public bool IsDHCPAddressReceiving {
            get => GetValue<bool>(IsDHCPAddressReceivingProperty);
            set => SetValue(IsDHCPAddressReceivingProperty, value);
        }

        public static readonly PropertyData ModeProperty = RegisterProperty<VideoServerNetworkAdapterSettingsViewModel, AdapterMode>(x => x.Mode);

        public AdapterMode Mode {
            get => GetValue<AdapterMode>(ModeProperty);
            set => SetValue(ModeProperty, value);
        }

        public IReadOnlyList<AdapterMode> ModePossibleValues { get; }

        public static readonly PropertyData IpProperty = RegisterProperty<VideoServerNetworkAdapterSettingsViewModel, string>(x => x.Ip);

        [ViewModelToModel(nameof(Model))]
        public string Ip {
            get => GetValue<string>(IpProperty);
            set => SetValue(IpProperty, value);
        }

        public static readonly PropertyData MaskProperty = RegisterProperty<VideoServerNetworkAdapterSettingsViewModel, string>(x => x.Mask);

        [ViewModelToModel(nameof(Model))]
        public string Mask {
            get => GetValue<string>(MaskProperty);
            set => SetValue(MaskProperty, value);
        }

        public static readonly PropertyData IsGatewaySupportedProperty = RegisterProperty<VideoServerNetworkAdapterSettingsViewModel, bool>(x => x.IsGatewaySupported);

        [ViewModelToModel(nameof(Model), Mode = ViewModelToModelMode.OneWay)]
        public bool IsGatewaySupported => GetValue<bool>(IsGatewaySupportedProperty);

        public static readonly PropertyData NoNetProperty = RegisterProperty<VideoServerNetworkAdapterSettingsViewModel, bool>(x => x.NoNet);

        [ViewModelToModel(nameof(Model), Mode = ViewModelToModelMode.OneWay)]
        public bool NoNet => GetValue<bool>(NoNetProperty);

        public static readonly PropertyData GatewayProperty = RegisterProperty<VideoServerNetworkAdapterSettingsViewModel, string>(x => x.Gateway);

        [ViewModelToModel(nameof(Model))]
        public string Gateway {
            get => GetValue<string>(GatewayProperty);
            set => SetValue(GatewayProperty, value);
        }

        /// <summary>
        /// True only when a NetworkSettings object was passed in.
        /// </summary>
        public bool IsPortSupported => NetworkSettings != null;
        public IReadOnlyList<uint> PortPossibleValues { get; }

        public static readonly PropertyData PortProperty = RegisterProperty<VideoServerNetworkAdapterSettingsViewModel, uint>(x => x.Port);

        /// <summary>
        /// Mapped to NetworkSettings rather than Model, so Port reads and writes the port of the
        /// second model.
        /// </summary>
        [ViewModelToModel(nameof(NetworkSettings))]
        public uint Port {
            get => GetValue<uint>(PortProperty);
            set => SetValue(PortProperty, value);
        }

        public static readonly PropertyData ModelProperty = RegisterProperty<VideoServerNetworkAdapterSettingsViewModel, VideoServerNetworkAdapterSettings>(x => x.Model);

        [Model(SupportIEditableObject = false)]
        public VideoServerNetworkAdapterSettings Model {
            get => GetValue<VideoServerNetworkAdapterSettings>(ModelProperty);
            private set => SetValue(ModelProperty, value);
        }

        public static readonly PropertyData NetworkSettingsProperty = RegisterProperty<VideoServerNetworkAdapterSettingsViewModel, INetworkSettings>(x => x.NetworkSettings);

        [Model(SupportIEditableObject = false)]
        public INetworkSettings NetworkSettings {
            get => GetValue<INetworkSettings>(NetworkSettingsProperty);
            private set => SetValue(NetworkSettingsProperty, value);
        }

        public VideoServerNetworkAdapterSettingsViewModel(ConstructorArgs args) {
            if (args == null) {
                throw new ArgumentNullException(nameof(args));
            }

            // AdapterSettings is required and a null value throws, whereas a null
            // NetworkSettingsForPort is accepted.
            Model = args.AdapterSettings ?? throw new ArgumentNullException(nameof(args.AdapterSettings));
            NetworkSettings = args.NetworkSettingsForPort;
            // Range(700, 31) yields 700 through 730; multiplied by ten, this gives 31 choices:
            // 7000, 7010, up to 7300.
            PortPossibleValues = Enumerable.Range(700, 31).Select(i => (uint)(i * 10)).ToList();
            // CanBeDisabled and the model's DHCP support decide which modes are offered. This list
            // must exist before UpdateMode runs, because UpdateMode checks it.
            List<AdapterMode> modePossibleValues = DetectPossibleModes(args.CanBeDisabled, Model.IsDHCPSupported);
            ModePossibleValues = modePossibleValues;
            // Derives the initial Mode from the model's current flags.
            UpdateMode();
            DeferValidationUntilFirstSaveCall = false;
        }

        private void SetTimer()
        {
             // 9000 ms, and one-shot because AutoReset is false, so the handler runs once per
             // disconnect.
             _timer = new Timer(9000);
            _timer.Elapsed += new System.Timers.ElapsedEventHandler(CloseDropDown);
            _timer.AutoReset = false;
            _timer.Enabled = true;
        }

        private void CloseDropDown(object sender, ElapsedEventArgs e)
        {
            // Closes the mode drop-down when the delay elapses, then stops and releases the timer
            // that fired.
            AdapterModeComboBoxIsOpen = false;
            _timer?.Stop();
            _timer?.Dispose();
        }

        protected override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs args) {
            switch (args.PropertyName) {
                // A change to either flag in the model recomputes Mode, so the selection follows
                // the model.
                case nameof(Model.IsEnabled):
                case nameof(Model.IsDHCPEnabled):
                    UpdateMode();
                    break;

                // Matches a "Port" change raised by either model. When the view model's value
                // differs from NetworkSettings.Port, the model's port is copied in, so the model's
                // value wins.
                case nameof(Port):
                    if (Port != NetworkSettings.Port) {
                        Port = NetworkSettings.Port;
                    }
                    break;
            }

            base.OnModelPropertyChanged(sender, args);
        }

        protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs args) {
            switch (args.PropertyName) {
                // Picking a mode in the view pushes it into the model's flags.
                case nameof(Mode):
                    UpdateModelMode();
                    break;
                
                case nameof(IsDisconnected):
                    // Going disconnected starts the nine-second close timer, and reconnecting
                    // stops the current one.
                    if (IsDisconnected)
                    {
                        SetTimer();
                    }
                    else
                    {
                        _timer.Stop();
                    }
                    break;
            }

            base.OnPropertyChanged(args);
        }

        /// <summary>
        /// Builds the offered modes in a fixed order (Disabled, DHCP, Manual), with Manual always
        /// present. For example, canBeDisabled false and isDHCPSupported true gives [DHCP, Manual],
        /// and both false gives only [Manual].
        /// </summary>
        private static List<AdapterMode> DetectPossibleModes(bool canBeDisabled,
            bool isDHCPSupported) {
            List<AdapterMode> possibleModes = new List<AdapterMode>(3);

            if (canBeDisabled) {
                possibleModes.Add(AdapterMode.Disabled);
            }

            if (isDHCPSupported) {
                possibleModes.Add(AdapterMode.DHCP);
            }

            possibleModes.Add(AdapterMode.Manual);

            return possibleModes;
        }

        private void UpdateModelMode() {
            // Change notifications are suspended while the model's flags are written.
            using (SuspendChangeNotifications(false)) {
                switch (Mode) {
                    case AdapterMode.Disabled:
                        // Disabled clears only IsEnabled; IsDHCPEnabled keeps whatever value it
                        // had.
                        Model.IsEnabled = false;
                        break;

                    case AdapterMode.DHCP:
                        Model.IsEnabled = true;
                        Model.IsDHCPEnabled = true;
                        break;

                    case AdapterMode.Manual:
                        Model.IsEnabled = true;
                        Model.IsDHCPEnabled = false;
                        break;
                }

            }
        }

        private void UpdateMode() {
            using (SuspendChangeNotifications(false)) {
                // A disabled model maps to Disabled only when that mode is offered. Otherwise Mode
                // is left as it was; for example, a model with IsEnabled false on an adapter built
                // with canBeDisabled false keeps its previous Mode.
                if (!Model.IsEnabled) {
                    if (ModePossibleValues.Contains(AdapterMode.Disabled)) {
                        Mode = AdapterMode.Disabled;
                        return;
                    }
                }
                else {
                    // For an enabled model, IsDHCPEnabled true gives DHCP and false gives Manual.
                    // ModePossibleValues is not consulted on this branch.
                    if (Model.IsDHCPEnabled) {
                        Mode = AdapterMode.DHCP;
                        return;
                    }

                    Mode = AdapterMode.Manual;
                }
            }
        }

        protected override void ValidateFields(List<IFieldValidationResult> validationResults) {
            // Base validation runs first. The checks below add to its results only in Manual mode,
            // so DHCP and Disabled skip all address checks.
            base.ValidateFields(validationResults);

            if (Mode != AdapterMode.Manual) {
                return;
            }

            // An empty Ip and an unparsable Ip get different messages, and each field gets at most
            // one error.
            if (string.IsNullOrEmpty(Ip)) {
                validationResults.Add(FieldValidationResult.CreateError(IpProperty, Localization.IPAddressIsEmptyErrorMessage));
            }
            else if (!IPAddress.TryParse(Ip, out IPAddress _)) {
                validationResults.Add(FieldValidationResult.CreateError(IpProperty, Localization.IPAddressParseErrorMessage));
            }

            if (string.IsNullOrEmpty(Mask)) {
                validationResults.Add(FieldValidationResult.CreateError(MaskProperty, Localization.MaskNotSpecified));
            }
            else if (!IPAddress.TryParse(Mask, out IPAddress _)) {
                validationResults.Add(FieldValidationResult.CreateError(MaskProperty, Localization.IPMaskParseErrorMessage));
            }
            else if (Mask == "255.255.255.255")
            {
                validationResults.Add(FieldValidationResult.CreateError(MaskProperty, Localization.ForbiddenIpMaskErrorMessage));
            }

            // Gateway is optional: an empty value passes, and only a non-empty unparsable value is
            // an error, which reuses the IP address parse message.
            if (!string.IsNullOrEmpty(Gateway) &&
                !IPAddress.TryParse(Gateway, out IPAddress _)) {
                validationResults.Add(FieldValidationResult.CreateError(GatewayProperty, Localization.IPAddressParseErrorMessage));
            }
        }
    }
}
