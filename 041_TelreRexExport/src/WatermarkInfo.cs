/*
 * Carries whether a watermark is wanted and its text, and rejects a watermark request with null or
 * empty text.
 */
using System;

namespace TelreRex.Export
{
    public class WatermarkInfo
    {
        public bool NeedWatermark { get; }
        public string WatermarkText { get; }


        public WatermarkInfo(bool needWatermark, string watermarkText)
        {
            // Text is checked only when a watermark is requested.
            if ((needWatermark) && string.IsNullOrEmpty(watermarkText))
                throw new ArgumentException(
                    "Value cannot be null or empty.", nameof(WatermarkText));
            NeedWatermark = needWatermark;
            WatermarkText = watermarkText;
        }
    }
}
