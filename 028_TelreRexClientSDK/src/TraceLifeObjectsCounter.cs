/*
 * Static int and long fields holding counts that the whole process shares.
 */
namespace TelreRex.Client.SDK;

public static class TraceLifeObjectsCounter {
    public static int CellsCount;
    public static int VideoPipeLinesCount;
    public static long VideoFramesCount;
    public static long FrameDataCount;
    public static long DecodedFrameWrappersCount;
}
