/*
 * Wraps a list of automation settings that the constructor starts as an empty array, so a new
 * instance enumerates as empty rather than null.
 */
using System;
using System.Collections.Generic;

namespace TelreRex.Analytics.Core
{
    public class ChannelAutomationSettings
    {
        public IReadOnlyList<AutomationSettings> AutomationSettings
        {
            get;
            set;
        }

        public ChannelAutomationSettings()
        {
            AutomationSettings = Array.Empty<AutomationSettings>();
        }
    }
}
