/*
 * Catel log listener whose Write is empty, so every entry routed to it is discarded.
 */
using System;
using System.Collections.Concurrent;
using Catel.Logging;
using TelreRex.UICommon;

namespace TelreRex.Client
{
    class TestLogListener : LogListenerBase
    {
        protected override void Write(ILog log, string message, LogEvent logEvent, object extraData, LogData logData, DateTime time)
        {
        }
    }
}
