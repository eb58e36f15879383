using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using TelreRex.Analytics.Core.AlarmEvents;

namespace TelreRex.Analytics.Core
{
    /// <summary>
    /// The message bus of a server with alarm rules: each frame's events are checked against the
    /// alarm conditions of the frame's channel, and the alarms raised travel in the message to every
    /// consumer.
    /// </summary>
    public class AlarmCheckingMessageBus : MessageBus
    {
        private readonly CompositeAlarmEventsChecker _alarmEventsChecker;

        public AlarmCheckingMessageBus(IReadOnlyList<IFrameResultProcessor> consumers, CompositeAlarmEventsChecker alarmEventsChecker,
            ILogger<IMessageBus> logger)
            : base(consumers, logger)
        {
            _alarmEventsChecker = alarmEventsChecker ?? throw new ArgumentNullException(nameof(alarmEventsChecker));
        }

        protected override async Task<IBusMessage> PopulateAsync(FrameResult frameResult)
        {
            var message = (ChannelBusMessage)await base.PopulateAsync(frameResult);
            try
            {
                message.AlarmEvents = _alarmEventsChecker.CheckConditions(frameResult.Events, frameResult.ChannelID);
            }
            catch (Exception e)
            {
                OnError(e, "Alarm conditions check failed.");
                message.AlarmEvents = Array.Empty<AlarmEvent>();
            }
            return message;
        }
    }
}
