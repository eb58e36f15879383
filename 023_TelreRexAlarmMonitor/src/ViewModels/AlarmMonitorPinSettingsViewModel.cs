/*
 * Edits the settings of an alarm monitor that is driven by a camera pin. The view model exposes
 * the chosen pin and channel as objects and stores them in the model as markers. The constructor
 * resolves the stored markers back to objects through the channel and pin providers.
 * OnPropertyChanged writes each new selection into the model as markers and updates
 * SavedSourceName.
 */
using Catel.Data;
using Catel.MVVM;
using Catel.Runtime.Serialization;
using JetBrains.Annotations;
using TelreRex.AlarmMonitor.Profile;
using TelreRex.Client;
using TelreRex.Client.Localization;
using TelreRex.Client.Models;
using TelreRex.Client.Models.Sound;
using TelreRex.Client.SDK;
using TelreRex.UICommon;
using System;

namespace TelreRex.AlarmMonitor.ViewModels
{
    /// <summary>
    /// Validated with the same validator as the base settings view model.
    /// </summary>
    [ValidateModel(typeof(AlarmMonitorBaseSettingsViewModelValidator))]
    [PublicAPI]
    public class AlarmMonitorPinSettingsViewModel : AlarmMonitorBaseSettingsViewModel
    {
        #region Dependency Properties

        public static readonly PropertyData SelectedSourcePinProperty
            = RegisterProperty<AlarmMonitorPinSettingsViewModel, ICameraPin>(x => x.SelectedSourcePin);

        public static readonly PropertyData SelectedSourceChannelProperty
            = RegisterProperty<AlarmMonitorPinSettingsViewModel, IServerChannel>(x => x.SelectedSourceChannel);

        #endregion

        #region Dependency Properties accessors
        /// <summary>
        /// These objects are looked up from markers and are not serialized; the markers in the
        /// model are the persisted state.
        /// </summary>
        [ExcludeFromSerialization]
        public IServerChannel SelectedSourceChannel
        {
            get => GetValue<IServerChannel>(SelectedSourceChannelProperty);
            set => SetValue(SelectedSourceChannelProperty, value, true);
        }

        [ExcludeFromSerialization]
        public ICameraPin SelectedSourcePin
        {
            get => GetValue<ICameraPin>(SelectedSourcePinProperty);
            set => SetValue(SelectedSourcePinProperty, value, true);
        }
       
        #endregion

        #region Private properties

        /// <summary>
        /// Typed reference to the constructor's model, kept for the pin-specific PinMarker.
        /// </summary>
        [ExcludeFromSerialization]
        private AlarmMonitorPinSettings PinModel { get; }

        [ExcludeFromSerialization]
        private IChannelsPinsProvider PinsProvider { get; }
        #endregion

        public AlarmMonitorPinSettingsViewModel(AlarmMonitorPinSettings model, IChannelsProvider channelsProvider, 
            IChannelsPinsProvider pinsProvider, IScheduleOptions scheduleOptions,
            ISoundDescriptionManager soundDescriptionManager, IViewModelFactory viewModelFactory, IAnalyticsLinkService linkService)
            : base (model, channelsProvider, scheduleOptions, soundDescriptionManager, viewModelFactory, linkService)
        {
            PinModel = model ?? throw new ArgumentNullException(nameof(model));
            PinsProvider = pinsProvider ?? throw new ArgumentNullException(nameof(pinsProvider));
            // The channel is resolved before the pin, so the SelectedSourcePin handler can already
            // include the channel's name in SavedSourceName.
            SelectedSourceChannel = channelsProvider.FindAnyChannel(Model.SourceChannelMarker);
            SelectedSourcePin = PinsProvider.FindAnyPin(model.PinMarker);
        }

        protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(SelectedSourcePin))
            {
                if (SelectedSourcePin != null)
                {
                    // The channel marker is derived by cropping the pin's marker, so the model's
                    // source channel follows the chosen pin.
                    PinModel.PinMarker = SelectedSourcePin.Marker;
                    PinModel.SourceChannelMarker = SelectedSourcePin.Marker.CropToCameraMarker();
                    
                    // For example, pin "Input 1" with channel "Cam A" gives "Input 1 (Cam A)";
                    // with no channel it gives "Input 1 ()".
                    SavedSourceName = $"{SelectedSourcePin.Name} ({SelectedSourceChannel?.Name})";
                }
                else
                {
                    // Clearing the pin clears only the displayed name; the stored markers keep
                    // their last values.
                    SavedSourceName = null;
                }
            }

            if (e.PropertyName == nameof(SelectedSourceChannel))
            {
                // A null channel leaves the previous channel marker in the model.
                if (SelectedSourceChannel != null)
                {
                    Model.SourceChannelMarker = SelectedSourceChannel.Marker;
                }
            }

            // The base handling runs only after the model has been updated.
            base.OnPropertyChanged(e);
        }
    }
}
