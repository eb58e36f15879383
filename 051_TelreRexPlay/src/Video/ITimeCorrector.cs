/*
 * Exposes one query returning the current delay as a TimeSpan.
 */
using System;

namespace TelreRex.Play.Video;

public interface ITimeCorrector
{
    TimeSpan GetCurrentDelay();
}
