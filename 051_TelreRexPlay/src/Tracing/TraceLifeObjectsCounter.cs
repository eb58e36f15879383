/*
 * Static integer counters, shared process-wide as public fields.
 */
namespace TelreRex.Play.Tracing;

public static class TraceLifeObjectsCounter
{
    public static int VideoPipeLinesCount;
    public static int DecodedFrameWrappersCount;
    public static int FrameDataCount;
}
