using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using TelreRex.Analytics.Core.AlarmEvents;

namespace TelreRex.Analytics.Core
{
    /// <summary>
    /// The message bus of a server with alarm rules: each frame's events are checked against the
    /// alarm conditions of the frame's channel, and the alarms raised travel in the message to every
    /// consumer; with a car events recorder, the frame's plates are recorded and its parking
    /// travels in the message too; with the person-checkpoint sessions, the persons that the checks
    /// found on a session's channel are counted in the session.
    /// </summary>
    public class AlarmCheckingMessageBus : MessageBus
    {
        private readonly ICompositeAlarmEventsChecker _alarmEventsChecker;
        private readonly CarEventsRecorder _carEvents;
        private readonly SqlitePersonCheckpointRepository _checkpoints;

        public AlarmCheckingMessageBus(IReadOnlyList<IFrameResultProcessor> consumers, ICompositeAlarmEventsChecker alarmEventsChecker,
            ILogger<IMessageBus> logger, CarEventsRecorder carEvents = null, SqlitePersonCheckpointRepository checkpoints = null)
            : base(consumers, logger)
        {
            _alarmEventsChecker = alarmEventsChecker ?? throw new ArgumentNullException(nameof(alarmEventsChecker));
            _carEvents = carEvents;
            _checkpoints = checkpoints;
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
                message.AlarmEvents = Array.Empty<InfoEventBase>();
            }

            if (_checkpoints != null)
            {
                try
                {
                    foreach (var trace in message.AlarmEvents.OfType<ModifyTracePersonCheckpointRequest>())
                        await _checkpoints.RecordTraceAsync(trace, CancellationToken.None);
                }
                catch (Exception e)
                {
                    OnError(e, "Person checkpoint recording failed.");
                }
            }

            if (_carEvents != null)
            {
                try
                {
                    message.Parking = await _carEvents.RecordAsync(frameResult, CancellationToken.None);
                }
                catch (Exception e)
                {
                    OnError(e, "Car events recording failed.");
                }
            }
            return message;
        }
    }
}
