/*
 * Shows channel-settings errors to the user as snackbar messages, built from localized text plus
 * the exception message, and passes trace text to a callback. Both the queue and the callback are
 * set once, at construction.
 */
using System;
using MaterialDesignThemes.Wpf;
using TelreRex.Configurator.SDK;
using TelreRex.Configurator.SDK.Models.Channels.Settings;

namespace TelreRex.Configurator.ViewModels
{
    public class ChannelManualSettingsReporter : IChannelManualSettingsReporter
    {
        private ISnackbarMessageQueue? _messageQueue;
        private Action<string>? _trace;

        public ChannelManualSettingsReporter(ISnackbarMessageQueue messageQueue, Action<string>? trace)
        {
            _messageQueue = messageQueue;
            _trace = trace;
        }

        /// <summary>
        /// Puts the exception message into the localized format string's placeholder, while the
        /// audio error below appends it after a colon.
        /// </summary>
        public void OnGetOnvifPtzSettingsError(Exception ex) => _messageQueue!.Enqueue(string.Format(Localization.GetOnvifPtzProfileError, ex.Message));
        public void OnConfigCameraForBidirectionalAudioError(Exception ex) => _messageQueue!.Enqueue(Localization.ConfigCameraForBidirectionalAudioError + ": " + ex.Message);
        /// <summary>
        /// Passes the message unchanged to the callback given to the constructor.
        /// </summary>
        public void Trace(string message) => _trace!(message);
    }
}
