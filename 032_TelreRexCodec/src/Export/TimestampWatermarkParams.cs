/*
 * Adds no members to WatermarkParams; it only gives the same settings a distinct type.
 */
namespace TelreRex.Codec.Export;

public class TimestampWatermarkParams : WatermarkParams
{
    public TimestampWatermarkParams(bool needWatermark, byte[] watermarkData, int watermarkLineSize)
        : base(needWatermark, watermarkData, watermarkLineSize)
    {
    }
}
