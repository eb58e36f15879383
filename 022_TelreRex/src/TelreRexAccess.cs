/*
 * Holds a user's access levels for play, PTZ, read and write, bound to the server setting keys
 * named in each ServerSetting attribute. Setters are private and raise PropertyChanged through
 * NotifyObject, so outside code only reads and observes these values.
 */
using TelreRex.Enterprise.Domain.Shared.Security;

namespace TelreRex
{
    public class TelreRexAccess : NotifyObject
    {
        private AccessLevel _play;
        private AccessLevel _ptz;
        private AccessLevel _read;
        private AccessLevel _write;

        [ServerSetting("play")]
        public AccessLevel Play
        {
            get => _play;
            private set => SetProperty(ref _play, value, nameof(Play));
        }

        /// <summary>
        /// Разрешение на управление PTZ (&quot;0&quot;=none, &quot;1&quot;=limited, &quot;2&quot;=full).
        /// Кроме того, он отражает разрешение на доступ к GPIO.
        /// </summary>
        [ServerSetting("ptz")]
        public AccessLevel PTZ
        {
            get => _ptz;
            private set => SetProperty(ref _ptz, value, nameof(PTZ));
        }

        [ServerSetting("read")]
        public AccessLevel Read
        {
            get => _read;
            private set => SetProperty(ref _read, value, nameof(Read));
        }

        [ServerSetting("write")]
        public AccessLevel Write
        {
            get => _write;
            private set => SetProperty(ref _write, value, nameof(Write));
        }
    }
}
