/*
 * Holds an immutable watermark flag and its text. The text must be non-empty only when a watermark
 * is requested, so (false, null) is accepted.
 */
using System;

namespace TelreRex.ClientCore.Models
{
    public class WatermarkInfo
    {
        public WatermarkInfo(bool needWatermark, string watermarkText)
        {
            if (needWatermark && string.IsNullOrEmpty(watermarkText))
                throw new ArgumentException("Value cannot be null or empty.", nameof(watermarkText));
            NeedWatermark = needWatermark;
            WatermarkText = watermarkText;
        }

        public bool NeedWatermark { get; }

        public string WatermarkText { get; }
    }
}
