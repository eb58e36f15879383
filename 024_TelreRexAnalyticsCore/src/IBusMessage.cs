/*
 * A bus message exposes its timestamp and whether it has been processed.
 */
using System;

namespace TelreRex.Analytics.Core
{
    public interface IBusMessage
    {
        DateTime Timestamp { get; }

        bool IsProcessed { get; }
    }
}
