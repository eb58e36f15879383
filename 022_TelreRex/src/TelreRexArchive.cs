/*
 * Holds a server's archive state: the server reference and a RecorderStorage whose properties
 * carry ServerSetting keys and raise change notifications through NotifyObject.SetProperty.
 * QueryRecorderStatistics sends two get commands through the server for speed figures; replies are
 * not awaited here.
 */
using System;
using JetBrains.Annotations;
using TelreRex.Messaging;

namespace TelreRex
{
    public class TelreRexArchive : NotifyObject
    {
        [NotNull] [PublicAPI] public TelreRexServer Server { get; }

        [ServerSetting("storage"), PublicAPI]
        public RecorderStorage Storage { get; } = new RecorderStorage();

        /// <summary>
        /// Internal, so only the library creates archives; a null server throws
        /// ArgumentNullException.
        /// </summary>
        internal TelreRexArchive([NotNull] TelreRexServer server)
        {
            Server = server ?? throw new ArgumentNullException(nameof(server));
        }

        [PublicAPI]
        public void QueryRecorderStatistics()
        {
            // The two commands are sent as separate requests, one after the other, without waiting
            // between them.
            Server.SendRequest(new GetCommand("server.speed"));
            Server.SendRequest(new GetCommand("recorder.storage.speed"));
        }

        /// <summary>
        /// Properties have private setters and store their values through SetProperty, which raises
        /// the change notifications.
        /// </summary>
        public class RecorderStorage : NotifyObject
        {
            private int _enabledMask;
            private bool _isSmart;
            private int _speed;
            private int _totalSpace;
            private int _mptnum;

            [ServerSetting("enabled"), PublicAPI]
            public int EnabledMask
            {
                get => _enabledMask;
                private set => SetProperty(ref _enabledMask, value);
            }

            [ServerSetting("smart"), PublicAPI]
            public bool IsSmart
            {
                get => _isSmart;
                private set => SetProperty(ref _isSmart, value);
            }

            [ServerSetting("speed"), PublicAPI]
            public int Speed
            {
                get => _speed;
                private set => SetProperty(ref _speed, value);
            }

            [ServerSetting("total_mem"), PublicAPI]
            public int TotalSpace
            {
                get => _totalSpace;
                private set => SetProperty(ref _totalSpace, value);
            }

            [ServerSetting("mptnum"), PublicAPI]
            public int MptNum
            {
                get => _mptnum;
                private set => SetProperty(ref _mptnum, value);
            }
        }
    }
}
