using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// Base of the overlays that frame a region of the picture and name it. Regions are in frame
    /// coordinates (0..1 of the picture's width and height) and are scaled to the drawn size.
    /// </summary>
    public abstract class RegionDrawable : IDrawable
    {
        protected static readonly Brush FrameBrush = Freeze(new SolidColorBrush(Color.FromRgb(0xFF, 0xC1, 0x07)));
        protected static readonly Pen FramePen = Freeze(new Pen(FrameBrush, 2));
        private static readonly Typeface LabelTypeface = new("Segoe UI");

        protected RegionDrawable(string id, Rect region)
        {
            ID = id;
            Region = region;
        }

        public event EventHandler ReDraw;

        public string ID { get; }

        public Rect Region { get; }

        /// <summary>
        /// The text shown above the region; nothing for null or empty.
        /// </summary>
        protected abstract string Label { get; }

        public virtual void Render(DrawingContext dc, Size size, DpiScale dpiScale)
        {
            if (Region.IsEmpty)
                return;

            var rect = Scale(Region, size);
            dc.DrawRectangle(null, FramePen, rect);
            DrawText(dc, Label, new Point(rect.Left, Math.Max(0, rect.Top - 18)), dpiScale);
        }

        public static Rect Scale(Rect region, Size size)
        {
            return new Rect(region.X * size.Width, region.Y * size.Height, region.Width * size.Width, region.Height * size.Height);
        }

        public static Point Scale(System.Drawing.PointF point, Size size)
        {
            return new Point(point.X * size.Width, point.Y * size.Height);
        }

        public static void DrawText(DrawingContext dc, string text, Point origin, DpiScale dpiScale)
        {
            if (string.IsNullOrEmpty(text))
                return;

            var formattedText = new FormattedText(text, CultureInfo.CurrentUICulture, FlowDirection.LeftToRight,
                LabelTypeface, 14, FrameBrush, dpiScale.PixelsPerDip);
            dc.DrawRectangle(Brushes.Black, null, new Rect(origin, new Size(formattedText.Width, formattedText.Height)));
            dc.DrawText(formattedText, origin);
        }

        private static T Freeze<T>(T freezable) where T : Freezable
        {
            freezable.Freeze();
            return freezable;
        }
    }
}
