/*
 * Creates a named channel that starts disabled and has its own new AnalyticsSettings instance,
 * while the constructor rejects a null name with ArgumentNullException.
 */
using System;

namespace TelreRex.Analytics.SDK
{
    public partial class Channel
    {
        public Channel(string name)
        {
            Name = name ?? throw new ArgumentNullException(nameof(name));
            Analytics = new AnalyticsSettings();
        }

        public bool IsEnabled { get; set; }
        public string Name { get; set; }
        public string Uri { get; set; }
        public AnalyticsSettings Analytics { get; set; }
    }
}
