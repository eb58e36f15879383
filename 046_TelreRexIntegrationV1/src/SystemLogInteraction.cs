/*
 * Feeds system log entries from an archive subscription. Each packet that is a Messaging
 * LogMessage is converted by LogEntriesConverter and passed to OnNewLogData, and any other packet
 * is dropped. The subscription is set to deliver log and user-action records, and the base class
 * gets suspend and resume thresholds of 8000 and 2000.
 */
using TelreRex.Archive;
using TelreRex.Client.SDK;
using TelreRex.Messaging;
using System;

namespace TelreRex.IntegrationV1
{
    class SystemLogInteraction : LogInteractionBase<Client.SDK.LogMessage>
    {
        private LogEntriesConverter LogEntriesConverter { get; }

        protected override int SuspendThreshold { get; } = 8000;

        protected override int ResumeThreshold { get; } = 2000;

        public SystemLogInteraction(TelreRexArchiveSubscription sub, LogEntriesConverter logEntriesConverter)
            : base(sub)
        {
            LogEntriesConverter = logEntriesConverter ?? throw new ArgumentNullException(nameof(logEntriesConverter));
        }

        protected override void OnNewMedia(MediaPacket mediaPacket)
        {
            var message = mediaPacket as TelreRex.Messaging.LogMessage;
            if (message == null)
            {
                return;
            }

            var entry = LogEntriesConverter.Convert(message);
            OnNewLogData(entry);
        }

        /// <summary>
        /// The query is not used; the settings are the same for every query.
        /// </summary>
        protected override void SetupSettings(Client.SDK.LogQuery logQuery, PlaybackSettings subSettings)
        {
            subSettings.Log = true;
            subSettings.UserActions = true;
        }

        protected override void OnEndOfRecordsInternal() { }
    }
}
