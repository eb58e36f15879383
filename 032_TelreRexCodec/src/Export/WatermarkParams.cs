/*
 * Immutable watermark settings: a flag, a data array and a line size. The array is stored by
 * reference, not copied.
 */
namespace TelreRex.Codec.Export;

public class WatermarkParams
{
    public bool NeedWatermark { get; }

    public byte[] WatermarkData { get; }

    public int WatermarkLineSize { get; }

    public WatermarkParams(bool needWatermark, byte[] watermarkData, int watermarkLineSize)
    {
        NeedWatermark = needWatermark;
        WatermarkData = watermarkData;
        WatermarkLineSize = watermarkLineSize;
    }
}
