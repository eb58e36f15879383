/*
 * Gives the activity detector its defaults: empty area and alarm-time arrays, a one-minute stored
 * interval and object sizes from 0.1 to 0.5.
 */
using System;
using System.Drawing;

namespace TelreRex.Analytics.SDK
{
    public class DeviceControlDetectorSettings : BaseActivityDetectorSettings
    {
        public DeviceControlDetectorSettings()
        {
            Areas = Array.Empty<Polygon>();
            AreasActivityAlarmTime = Array.Empty<TimeSpan>();
            AreasInactivityAlarmTime = Array.Empty<TimeSpan>();
            StoredInterval = TimeSpan.FromMinutes(1);
            MinObjectSize = new SizeF(0.1f, 0.1f);
            MaxObjectSize = new SizeF(0.5f, 0.5f);
        }
    }
}
