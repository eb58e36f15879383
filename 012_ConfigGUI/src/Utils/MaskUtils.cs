using TelreRex.Analytics.SDK;

namespace ConfigGUI.Utils;

/// <summary>
/// A detector's region of interest as the server keeps it (ProcessMask: the mask's bytes, deflated
/// and in base64) and as the zone editor paints it (a byte per cell, 1 analysed, 0 not).
/// </summary>
public static class MaskUtils
{
    /// <summary>
    /// The side of a new mask: the 100x100 grid that GeometryHelper.PrepareMask samples.
    /// </summary>
    private const int DefaultSize = 100;

    /// <summary>
    /// A detector without a region analyses the whole frame, so it gives a mask of ones.
    /// </summary>
    public static byte[,] GetMask(ProcessMask? roi)
    {
        if (roi != null)
            return roi.GetMask();

        var mask = new byte[DefaultSize, DefaultSize];
        for (var i = 0; i < DefaultSize; i++)
        for (var j = 0; j < DefaultSize; j++)
            mask[i, j] = 1;
        return mask;
    }

    /// <summary>
    /// The inverse of ProcessMask.GetMask: its first dimension is the width, its second the height.
    /// </summary>
    public static ProcessMask Create(byte[,] mask)
    {
        var bytes = new byte[mask.Length];
        Buffer.BlockCopy(mask, 0, bytes, 0, bytes.Length);
        return new ProcessMask(mask.GetLength(1), mask.GetLength(0), Convert.ToBase64String(Deflate.Compress(bytes)));
    }
}
