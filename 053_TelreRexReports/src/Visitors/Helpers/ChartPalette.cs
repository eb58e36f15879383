/*
 * Shared WPF colors and brushes for the visitor charts: two named base colors with frozen brushes
 * built from them, plus LiveCharts color collections for age, emotion and gender series.
 */
using System.Windows.Media;
using LiveCharts.Wpf;

namespace TelreRex.Reports.Visitors.Helpers
{
    public static class ChartPalette
    {
        #region Public

        public static Color Orange = Color.FromRgb(210, 105, 80);
        public static Color Gray = Color.FromRgb(95, 95, 95);

        /// <summary>
        /// Built once from Orange and Gray when the class initializes; because those are writable
        /// fields, assigning them later leaves these brushes unchanged.
        /// </summary>
        public static Brush OrangeBrush { get; } = CreateBrush(Orange);
        public static Brush GrayBrush { get; } = CreateBrush(Gray);

        /// <summary>
        /// Each collection is a single instance returned to every caller, so a change made through
        /// one consumer is seen by all.
        /// </summary>
        public static ColorsCollection AgeColors { get; } = new()
        {
            Color.FromRgb(239, 140, 121), // orange
            Color.FromRgb( 0, 148, 209 ), // blue
            Color.FromRgb( 10, 180, 149 ), // turquoise
            Color.FromRgb( 198, 185, 91 ), // sand
            Color.FromRgb( 239, 150, 235 ), // pink
            Color.FromRgb( 239, 180, 121 ),
            Color.FromRgb( 190, 113, 205 ), // violet
        };

        public static ColorsCollection EmotionColors { get; } = new()
        {
            Color.FromRgb( 60, 148, 229 ), // blue
            Color.FromRgb( 95, 210, 161 ),

            Color.FromRgb( 239, 100, 111 ), // orange
            Color.FromRgb( 160, 95, 166 ), // violet
            Color.FromRgb( 230, 167, 95 ),
            Color.FromRgb( 170, 103, 245 ),
        };

        public static ColorsCollection GenderColors { get; } = new()
        {
            Color.FromRgb( 10, 138, 179 ), // dark color
            Color.FromRgb( 229, 110, 121 ), // orange
        };

        #endregion

        #region Utilities methods

        /// <summary>
        /// Freezing makes the brush immutable, which lets WPF share it across threads and skip
        /// change tracking.
        /// </summary>
        private static SolidColorBrush CreateBrush(Color color)
        {
            var result = new SolidColorBrush(color);
            result.Freeze();
            return result;
        }

        #endregion
    }
}
