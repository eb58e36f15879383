/*
 * Reports device memory every second by raising Update with available and used memory in
 * megabytes, read from ActivityManager. The timer starts in the constructor and raises events on a
 * thread-pool thread. Dispose stops and releases it.
 */
using System;
using System.Timers;
using TelreRex.MobileApp.Infrastructure;
using AMemoryInfo = Android.App.ActivityManager.MemoryInfo;

namespace TelreRex.MobileApp.Droid
{
    public class MemoryInfo : IMemoryInfo, IDisposable
    {
        private Timer Timer;

        public event EventHandler<(double freeMemory, double usedMemory)> Update;

        public MemoryInfo()
        {
            Timer = new Timer(1000);
            Timer.Elapsed += TimerOnElapsed;
            Timer.Start();
        }

        private void TimerOnElapsed(object sender, ElapsedEventArgs e)
        {
            // If no context is available, info keeps its zero defaults and Update reports 0 and 0.
            AMemoryInfo info = new AMemoryInfo();

            if (MainActivity.CurrentActivity.BaseContext != null)
            {
                var activityManager = (Android.App.ActivityManager)MainActivity.CurrentActivity.BaseContext.GetSystemService(Android.Content.Context.ActivityService);
                activityManager?.GetMemoryInfo(info);
            }

            var totalMemory = info.TotalMem;
            // Bytes become megabytes by integer division before conversion to double:
            // 3,221,225,472 bytes gives 3072. Used memory is the total minus the available amount.
            var freeMemory = info.AvailMem / 1024 / 1024;
            var usedMemory = (totalMemory - info.AvailMem) / 1024 / 1024;

            Update?.Invoke(this, (freeMemory, usedMemory));
        }

        public void Dispose()
        {
            Timer.Stop();
            Timer?.Dispose();
            Timer = null;
        }
    }
}
