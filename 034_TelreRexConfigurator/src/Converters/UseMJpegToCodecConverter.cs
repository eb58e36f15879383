/*
 * Names the codec for a flag: true gives "MJPEG" and false gives "H264/H265".
 */
using System;
using Catel.MVVM.Converters;

namespace TelreRex.Configurator.Converters
{
    public class UseMJpegToCodecConverter : ValueConverterBase<bool>
    {
        #region Overrides of ValueConverterBase

        protected override object Convert(bool value, Type targetType, object parameter)
        {
            return value ? "MJPEG" : "H264/H265";
        }
        #endregion
    }
}
