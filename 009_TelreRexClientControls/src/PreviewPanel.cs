/*
 * Panel that stacks its children vertically, each centered horizontally, and narrows their
 * measuring width when their combined height exceeds the available height. MeasureOverride sums
 * child heights, derives a zoom factor, measures again at the scaled width and publishes that
 * width through DesiredMaxWidth. ArrangeOverride then places the children top to bottom by their
 * desired sizes.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace TelreRex.Client.Controls
{
    public class PreviewPanel : Panel
    {
        public static readonly DependencyProperty DesiredWidthProperty =
            DependencyProperty.Register("DesiredMaxWidth", typeof (double), typeof (PreviewPanel),
                                        new PropertyMetadata(0.0));

        // CeilToInt
        static private double Round(double value)
        {
            return Math.Ceiling(value);
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            var children = InternalChildren;
            var totalHeight = 0.0;
            var maxWidth = 0.0;
            foreach (UIElement child in children)
            {
                child.Measure(new Size(availableSize.Width, double.PositiveInfinity));
                var height = Round(child.DesiredSize.Height);
                if (maxWidth < Round(child.DesiredSize.Width))
                {
                    maxWidth = Round(child.DesiredSize.Width);
                }
                totalHeight += height;
            }

            // Ratio of available to total height, applied only when the children overflow a
            // positive height: 400 of content in 200 gives 0.5, so a 300-wide panel measures its
            // children at 150.
            var zoomFactor = totalHeight > availableSize.Height && availableSize.Height>0 ? (availableSize.Height/totalHeight) : 1.0;

            foreach (UIElement child in children)
            {
                child.Measure(new Size(Round(availableSize.Width*zoomFactor), double.PositiveInfinity));
            }

            DesiredMaxWidth = Round(availableSize.Width*zoomFactor);
            // An infinite or zero height reports the children's total height; otherwise the whole
            // available height is claimed. The width is the widest child from the first, unscaled
            // pass.
            var desiredHeight = double.IsPositiveInfinity(availableSize.Height) || (availableSize.Height == 0) ? totalHeight : availableSize.Height;
            return new Size(maxWidth, desiredHeight);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            var size = base.ArrangeOverride(finalSize);
            var children = InternalChildren;
            var totalHeight = 0.0;
            foreach (UIElement child in children)
            {
                var childSize = new Size(Round(child.DesiredSize.Width), Round(child.DesiredSize.Height));
                var x = Round((finalSize.Width - childSize.Width) / 2.0);
                var location = new Point(x, totalHeight);
                child.Arrange(new Rect(location, childSize));
                totalHeight += childSize.Height;
            }
            return size;
        }

        public double DesiredMaxWidth
        {
            get { return (double) GetValue(DesiredWidthProperty); }
            set { SetValue(DesiredWidthProperty, value); }
        }
    }
}
