/*
 * Formats a byte count as whole bytes, KB, MB or GB, choosing the unit by size and showing "no
 * data" for null.
 */
using System;
using System.Globalization;
using Catel.MVVM.Converters;
using TelreRex.Configurator.SDK;

namespace TelreRex.Configurator.Converters
{ 
    /// <summary>
    ///  Return text for disk size in different units
    /// </summary>
    public class DiskSpaceToStringConverter : ValueConverterBase<uint?>
    {
        #region Overrides of ValueConverterBase

        protected override object Convert(uint? value, Type targetType, object parameter)
        {
            if (!value.HasValue)
            {
                return Localization.NoData;
            }

            var val = (ulong)value.Value;

            // The invariant format is cloned because culture NumberFormat instances are read-only.
            // The clone sets a space as group separator and no decimals, so 12345 prints as "12
            // 345".
            var formatInfo = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
            formatInfo.NumberGroupSeparator = " ";
            formatInfo.NumberDecimalDigits = 0;

            // Each unit is used until the value reaches ten of the next unit, so 10239 bytes stays
            // in bytes.
            if (((ulong?)value ?? 0) < 10 * 1024L)
            {
                return $"{val.ToString("N", formatInfo)} {Localization.Byte}";
            }

            if (val < 10 * 1024 * 1024L)//Меньше, чем 10Мб
            {
                // Integer division truncates: 20000 bytes gives 19 KB.
                var valK = val / 1024L;
                return $"{valK.ToString("N", formatInfo)} {Localization.KByte}";
            }

            if (val < 10L * 1024 * 1024 * 1024) //Меньше, чем 10Гб
            {
                // For example, 15000000 bytes is at least 10 MB (10485760 bytes) and under 10 GB,
                // and 15000000 / 1048576 = 14.3 truncates to 14 MB.
                var valM = val / (1024L * 1024L);
                return $"{valM.ToString("N", formatInfo)} {Localization.MByte}";
            }
            else
            {
                var valG = val / (1024L * 1024L * 1024L);
                return $"{valG.ToString("N", formatInfo)} {Localization.GByte}";
            }
        }
        #endregion
    }
}
