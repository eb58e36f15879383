/*
 * Holds log messages, counting them by the runtime type of the original message, or by the
 * LogMessageData type when there is none; all messages get UnclassifiedObjectType.
 */
using TelreRex.Client.SDK.Events;

using System;

namespace TelreRex.Client.ViewModels
{
    public class LogEventsCollection : EventsCollection<LogMessageData>
    {
        #region Methods

        protected override Type GetEventType(LogMessageData ev) => ev.OriginalMessage?.GetType() ?? ev.GetType();
        protected override Type GetObjectType(LogMessageData ev) => typeof(UnclassifiedObjectType); 

        #endregion

        public LogEventsCollection()
        {
        }
    }
}
