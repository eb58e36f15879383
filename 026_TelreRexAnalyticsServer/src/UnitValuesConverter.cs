/*
 * Formats millimetre measurements of length, area or volume as display strings. A value stays in
 * mm, mm² or mm³ up to a threshold for its dimension. Above that threshold it is converted to cm,
 * cm² or cm³ and rounded to two decimals.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace TelreRex.AnalyticsServer
{
    public static class UnitValuesConverter
    {
        private enum UnitDimension
        {
            Linear = 0,
            Square = 1,
            Volume = 2,
        }

        private static string AsString(this UnitDimension dimension)
        {
            return dimension switch
            {
                UnitDimension.Linear => string.Empty,
                UnitDimension.Square => "²",
                UnitDimension.Volume => "³",
                _ => string.Empty
            };
        }

        /// <summary>
        /// Thresholds are compared with the raw millimetre value. A value exactly equal to the
        /// threshold stays in millimetres, so linear 100 gives "100 mm".
        /// </summary>
        private static float GetMaxValue(this UnitDimension dimension)
        {
            return dimension switch
            {
                UnitDimension.Linear => 100,
                UnitDimension.Square => 1000,
                UnitDimension.Volume => 10000,
                _ => 0,
            };
        }

        private static bool TryFormat(float value, float maxValue, [NotNullWhen(true)] out float? newValue)
        {
            if (value > maxValue)
            {
                // Dividing by a tenth of the threshold gives 10, 100 or 1000, which are the
                // mm-to-cm factors for length, area and volume. For example, linear 250 gives 25,
                // and square 1500 gives 15.
                newValue = (float) Math.Round(value / (maxValue / 10), 2);
                return true;
            }

            newValue = null;
            return false;
        }

        /// <summary>
        /// The number is formatted by string interpolation, so the decimal separator follows the
        /// current culture.
        /// </summary>
        private static string BuildUnitString(float value, string unit, string dimension)
        {
            return $"{value} {unit}{dimension}";
        }

        /// <summary>
        /// Zero and negative values never exceed a threshold, so they always stay in millimetres.
        /// </summary>
        private static string ConvertInner(float value, UnitDimension dimension)
        {
            var maxValue = GetMaxValue(dimension);
            var dimensionString = AsString(dimension);
            if (!TryFormat(value, maxValue, out var newValue))
            {
                return BuildUnitString(value, "mm", dimensionString);
            }

            // `newValue` is non-null here, because `TryFormat` returned true.
            return BuildUnitString(newValue.Value, "cm", dimensionString);
        }

        public static string ConvertToCm(float value)
        {
            return ConvertInner(value, UnitDimension.Linear);
        }

        public static string ConvertToCm2(float value)
        {
            return ConvertInner(value, UnitDimension.Square);
        }

        public static string ConvertToCm3(float value)
        {
            return ConvertInner(value, UnitDimension.Volume);
        }
    }
}
