using TelreRex.Utils;

namespace TelreRex
{
    /// <summary>
    /// The user's deny settings. Older servers send one combined value per action; newer ones send
    /// one value per camera slot 0 to 3.
    /// </summary>
    public class TelreRexDeny : DetailedNotifyObject, ITelreRexDeny
    {
        /// <summary>
        /// Bit mask indicating wheter Server is denied
        /// </summary>
        public const int ServerBitMask = 0x0010;

        /// <summary>
        /// Bit mask indicating wheter Log is denied
        /// </summary>
        public const int LogBitMask = 0x0008;

        /// <summary>
        /// Bit mask indicating wheter Devices should be hidden
        /// </summary>
        public const int DevicesBitMask = 0x0004;

        private int _play;
        private int _play0;
        private int _play1;
        private int _play2;
        private int _play3;

        private int _ptz;
        private int _ptz0;
        private int _ptz1;
        private int _ptz2;
        private int _ptz3;

        private int _read;
        private int _read0;
        private int _read1;
        private int _read2;
        private int _read3;

        private int _write;
        private int _write0;
        private int _write1;
        private int _write2;
        private int _write3;


        /// <summary>
        /// Запрет проигрывания;
        /// имеет смысл, только когда запрет для камеры не задан (использовать play<n>)
        /// </summary>
        [ServerSetting("play")]
        public int Play
        {
            get => _play;
            private set => SetProperty(ref _play, value, nameof(Play));
        }

        /// <summary>
        /// Запрет проигрывания 1-й камеры
        /// </summary>
        [ServerSetting("[0].play")]
        public int Play0
        {
            get => _play0;
            private set => SetProperty(ref _play0, value, nameof(Play0));
        }

        /// <summary>
        /// Запрет проигрывания 2-й камеры
        /// </summary>
        [ServerSetting("[1].play")]
        public int Play1
        {
            get => _play1;
            private set => SetProperty(ref _play1, value, nameof(Play1));
        }

        /// <summary>
        /// Запрет проигрывания 3-й камеры
        /// </summary>
        [ServerSetting("[2].play")]
        public int Play2
        {
            get => _play2;
            private set => SetProperty(ref _play2, value, nameof(Play2));
        }

        /// <summary>
        /// Запрет проигрывания 4-й камеры
        /// </summary>
        [ServerSetting("[3].play")]
        public int Play3
        {
            get => _play3;
            private set => SetProperty(ref _play3, value, nameof(Play3));
        }



        /// <summary>
        /// Запрет PTZ; имеет смысл, только когда запрет для камеры не задан (использовать ptz<n>)
        /// </summary>
        [ServerSetting("ptz")]
        public int PTZ
        {
            get => _ptz;
            private set => SetProperty(ref _ptz, value, nameof(PTZ));
        }

        /// <summary>
        /// Запрет доступа к PTZ камеры 1
        /// </summary>
        [ServerSetting("[0].ptz")]
        public int PTZ0
        {
            get => _ptz0;
            private set => SetProperty(ref _ptz0, value, nameof(PTZ0));
        }

        /// <summary>
        /// Запрет доступа к PTZ камеры 2
        /// </summary>
        [ServerSetting("[1].ptz")]
        public int PTZ1
        {
            get => _ptz1;
            private set => SetProperty(ref _ptz1, value, nameof(PTZ1));
        }

        /// <summary>
        /// Запрет доступа к PTZ камеры 3
        /// </summary>
        [ServerSetting("[2].ptz")]
        public int PTZ2
        {
            get => _ptz2;
            private set => SetProperty(ref _ptz2, value, nameof(PTZ2));
        }

        /// <summary>
        /// Запрет доступа к PTZ камеры 4
        /// </summary>
        [ServerSetting("[3].ptz")]
        public int PTZ3
        {
            get => _ptz3;
            private set => SetProperty(ref _ptz3, value, nameof(PTZ3));
        }


        /// <summary>
        /// Запрет получения видеопотока; имеет смысл, только когда запрет для камеры не задан (использовать read<n>)
        /// </summary>
        [ServerSetting("read")]
        public int Read
        {
            get => _read;
            private set => SetProperty(ref _read, value, nameof(Read));
        }

        /// <summary>
        /// Запрет получения видеопотока с камеры 1
        /// </summary>
        [ServerSetting("[0].read")]
        public int Read0
        {
            get => _read0;
            private set => SetProperty(ref _read0, value, nameof(Read0));
        }

        /// <summary>
        /// Запрет получения видеопотока с камеры 2
        /// </summary>
        [ServerSetting("[1].read")]
        public int Read1
        {
            get => _read1;
            private set => SetProperty(ref _read1, value, nameof(Read1));
        }

        /// <summary>
        /// Запрет получения видеопотока с камеры 3
        /// </summary>
        [ServerSetting("[2].read")]
        public int Read2
        {
            get => _read2;
            private set => SetProperty(ref _read2, value, nameof(Read2));
        }

        /// <summary>
        /// Запрет получения видеопотока с камеры 4
        /// </summary>
        [ServerSetting("[3].read")]
        public int Read3
        {
            get => _read3;
            private set => SetProperty(ref _read3, value, nameof(Read3));
        }


        /// <summary>
        /// Запрет управления камерой; имеет смысл, только когда запрет для камеры не задан (использовать write<n>)
        /// </summary>
        [ServerSetting("write")]
        public int Write
        {
            get => _write;
            private set => SetProperty(ref _write, value, nameof(Write));
        }

        /// <summary>
        /// Запрет записи с камеры 1
        /// </summary>
        [ServerSetting("[0].write")]
        public int Write0
        {
            get => _write0;
            private set => SetProperty(ref _write0, value, nameof(Write0));
        }

        /// <summary>
        /// Запрет записи с камеры 2
        /// </summary>
        [ServerSetting("[1].write")]
        public int Write1
        {
            get => _write1;
            private set => SetProperty(ref _write1, value, nameof(Write1));
        }

        /// <summary>
        /// Запрет записи с камеры 3
        /// </summary>
        [ServerSetting("[2].write")]
        public int Write2
        {
            get => _write2;
            private set => SetProperty(ref _write2, value, nameof(Write2));
        }

        /// <summary>
        /// Запрет записи с камеры 4
        /// </summary>
        [ServerSetting("[3].write")]
        public int Write3
        {
            get => _write3;
            private set => SetProperty(ref _write3, value, nameof(Write3));
        }


        internal bool IsRealtimeDenied(int channelID, bool isOldServer)
        {
            return IsDenied(channelID, isOldServer, Read, Read0, Read1, Read2, Read3);
        }

        internal bool IsPTZDenied(int channelID, bool isOldServer)
        {
            return IsDenied(channelID, isOldServer, PTZ, PTZ0, PTZ1, PTZ2, PTZ3);
        }

        internal bool IsPlayDenied(int channelID, bool isOldServer)
        {
            return IsDenied(channelID, isOldServer, Play, Play0, Play1, Play2, Play3);
        }

        internal bool IsWriteDenied(int channelID, bool isOldServer)
        {
            return IsDenied(channelID, isOldServer, Write, Write0, Write1, Write2, Write3);
        }

        /// <summary>
        /// Picks the single combined value for old servers, or the four per-slot values otherwise,
        /// and reads the bit for this channel.
        /// </summary>
        private static bool IsDenied(int channelID, bool isOldServer, int value, int value0, int value1, int value2, int value3)
        {
            TelreRexMask mask;

            // Server values grouping
            if (isOldServer)
            {
                mask = TelreRexMask.Create((uint)value);
            }
            else
            {
                mask = TelreRexMask.Create((uint)value0, (uint)value1, (uint)value2, (uint)value3);
            }

            // Channels are numbered from 0 to 3
            // for not existing ones we return:
            //  - true for save case
            if (channelID < 0 || channelID >= mask.Count)
            {
                return true;
            }

            return mask.Get(channelID);
        }
    }
}
