/*
 * Holds one GPIO pin's server-loaded texts and ONVIF token plus its live on/off state, raising
 * change notifications through NotifyObject.
 */
using JetBrains.Annotations;

namespace TelreRex
{
    public class PinProperties : NotifyObject
    {
        private string _caption;
        private string _title1251;
        private string _msgOn;
        private string _msgOff;
        private string _onvifToken;
        private bool? _state;

        /// <summary>
        /// Prefers Title1251 and falls back to the caption setting when it is null. Both backing
        /// setters raise Caption, so bindings refresh whichever source changes.
        /// </summary>
        [PublicAPI]
        public string Caption => Title1251 ?? CaptionOldEncoding;

        [ServerSetting("caption")]
        private string CaptionOldEncoding
        {
            get => _caption;
            set => SetProperty(ref _caption, value, nameof(Caption));
        }

        [ServerSetting("title1251", IsEncoding1251 = true)]
        internal string Title1251
        {
            get => _title1251;
            set => SetProperty(ref _title1251, value, nameof(Caption));
        }

        [ServerSetting("msg_on")]
        public string MessageOn
        {
            get => _msgOn;
            private set => SetProperty(ref _msgOn, value, nameof(MessageOn));
        }

        [ServerSetting("msg_off")]
        public string MessageOff
        {
            get => _msgOff;
            private set => SetProperty(ref _msgOff, value, nameof(MessageOff));
        }

        [ServerSetting("token")]
        public string OnvifToken
        {
            get => _onvifToken;
            private set => SetProperty(ref _onvifToken, value, nameof(OnvifToken));
        }

        /// <summary>
        /// null means unknown; set internally from GPIO signals and reset to null when the camera
        /// is disabled.
        /// </summary>
        public bool? State
        {
            get => _state;
            internal set => SetProperty(ref _state, value, nameof(State));
        }
    }
}
