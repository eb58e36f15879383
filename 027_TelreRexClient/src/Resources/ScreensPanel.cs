/*
 * Lays out children in one shared coordinate space and scales the whole layout uniformly to fit
 * the space it is offered. Each child has four attached values: Left, Top, DesiredWidth and
 * DesiredHeight. The child's own measured size is not used for placement. MeasureOverride finds
 * the bounding box of all children, picks the largest scale that fits both dimensions, and stores
 * the scale and box origin in fields. ArrangeOverride then places each child from those fields, so
 * it depends on measure having run first with the current children and values.
 */
using System.Windows;
using System.Windows.Controls;

namespace TelreRex.Client.Resources
{
    public class ScreensPanel : Panel
    {
        public static readonly DependencyProperty LeftProperty =
            DependencyProperty.RegisterAttached("Left", typeof(double), typeof(ScreensPanel), new PropertyMetadata(0.0));

        public static readonly DependencyProperty TopProperty =
            DependencyProperty.RegisterAttached("Top", typeof(double), typeof(ScreensPanel), new PropertyMetadata(0.0));


        public static readonly DependencyProperty DesiredWidthProperty = 
            DependencyProperty.RegisterAttached("DesiredWidth", typeof(double), typeof(ScreensPanel), new PropertyMetadata(0.0));

        public static readonly DependencyProperty DesiredHeightProperty =
            DependencyProperty.RegisterAttached("DesiredHeight", typeof(double), typeof(ScreensPanel), new PropertyMetadata(0.0));

        /// <summary>
        /// Scale and box origin that MeasureOverride computes and ArrangeOverride reads.
        /// </summary>
        double _scale;
        double _minX;
        double _minY;

        public static void SetTop(DependencyObject element, double value)
        {
            element.SetValue(TopProperty, value);
        }

        public static double GetTop(DependencyObject element)
        {
            return (double)element.GetValue(TopProperty);
        }

        public static void SetLeft(DependencyObject element, double value)
        {
            element.SetValue(LeftProperty, value);
        }

        public static double GetLeft(DependencyObject element)
        {
            return (double)element.GetValue(LeftProperty);
        }

        public static void SetDesiredWidth(DependencyObject element, double value)
        {
            element.SetValue(DesiredWidthProperty, value);
        }

        public static double GetDesiredWidth(DependencyObject element)
        {
            return (double)element.GetValue(DesiredWidthProperty);
        }

        public static void SetDesiredHeight(DependencyObject element, double value)
        {
            element.SetValue(DesiredHeightProperty, value);
        }

        public static double GetDesiredHeight(DependencyObject element)
        {
            return (double)element.GetValue(DesiredHeightProperty);
        }

        protected override Size MeasureOverride(Size constraint)
        {
            // The bounds start at zero, so the box always includes the origin. For example,
            // children spanning Left 100 to 300 give minX 0 and a width of 300, not 200. Only
            // negative Left or Top values move the origin.
            double maxX = 0.0;
            double minX = 0.0;

            double maxY = 0.0;
            double minY = 0.0;

            foreach (UIElement child in InternalChildren)
            {
                // Children are measured with unlimited size only so that WPF layout runs for them.
                // Their DesiredSize is ignored, and the attached DesiredWidth and DesiredHeight
                // are used instead.
                child.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

                var left = GetLeft(child);
                var top = GetTop(child); 
                var width = GetDesiredWidth(child);
                var right = left + width;
                var height = GetDesiredHeight(child);
                var bottom = top + height;

                maxX = maxX > right ? maxX : right;
                minX = minX > left ? left : minX;
                maxY = maxY > bottom ? maxY : bottom;
                minY = minY > top ? top : minY;
            }

            // maxX and maxY now hold the width and height of the bounding box, not its far edges.
            maxX = maxX - minX;
            maxY = maxY - minY;

            // The smaller ratio wins, so the layout fits in both directions. For example, an
            // 800x600 constraint and a 1920x1080 box give 0.4167 and 0.5556, so the scale is
            // 0.4167 and the panel asks for about 800x450. With no children the box is 0x0 and the
            // ratios divide by zero.
            var scale = constraint.Width / maxX < constraint.Height / maxY ?
                constraint.Width / maxX : constraint.Height / maxY;

            _scale = scale;
            _minX = minX;
            _minY = minY;
            return GetNewSize(maxX, maxY, scale);
        }

        /// <summary>
        /// Turns NaN into 0. NaN appears when an infinite scale from an empty box is multiplied by
        /// a zero extent.
        /// </summary>
        private static Size GetNewSize(double maxX, double maxY, double scale)
        {
            var newWidth = maxX * scale;
            var newHeight = maxY * scale;

            return new Size(double.IsNaN(newWidth) ? 0d : newWidth,
                            double.IsNaN(newHeight) ? 0d : newHeight);
        }

        /// <summary>
        /// Shifts each child by the stored box origin, then multiplies its position and size by the
        /// stored scale. The panel reports the full finalSize it was given, not the scaled box
        /// size.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            foreach (UIElement child in InternalChildren)
            {
                var x = GetLeft(child);
                var y = GetTop(child);
                var width = GetDesiredWidth(child);
                var height = GetDesiredHeight(child);

                // For example, with scale 0.4167 and minX 0, a child at Left 1920 with width 1920
                // lands at x 800 and is 800 wide.
                child.Arrange(
                    new Rect(
                        new Point((x - _minX) * _scale, (y - _minY) * _scale),
                        new Size(_scale * width, _scale * height)));
            }

            return finalSize;
        }
    }
}
