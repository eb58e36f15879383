using System;
using TelreRex.Analytics.SDK.Common;

namespace TelreRex.Analytics.SDK
{
    public static class Constants
    {
        public static readonly TimeSpan AverageInitializationTime = TimeSpan.FromSeconds(30);
    }
}
