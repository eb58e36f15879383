namespace TelreRex.MobileApp.Infrastructure
{
    /// <summary>
    /// H.265 NAL unit types, as the 6-bit nal_unit_type field carries them.
    /// </summary>
    public enum NALU_TYPE : uint
    {
        GST_H265_NAL_SPS = 33
    }
}
