/*
 * Stacks every child over the same area and sizes the panel to the widest and tallest child.
 * MeasureOverride measures each child with the full available size and takes the largest width and
 * height. With UseSquareLayout it reports a square of the larger of the two. ArrangeOverride asks
 * GetLocation for each child's rectangle: the whole final size, or a square centred on the panel.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace TelreRex.UICommon.Panels
{
    public class ClippingPanel : Panel
    {
        public bool UseSquareLayout
        {
            get => (bool)GetValue(UseSquareLayoutProperty);
            set => SetValue(UseSquareLayoutProperty, value);
        }

        /// <summary>
        /// Changing the flag re-runs both measure and arrange; the default is false.
        /// </summary>
        public static readonly DependencyProperty UseSquareLayoutProperty = DependencyProperty.Register(nameof(UseSquareLayout), typeof(bool), typeof(ClippingPanel), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange));

        protected override Size MeasureOverride(Size availableSize)
        {
            var maxWith = 0.0;
            var maxHeight = 0.0;
            foreach (UIElement child in InternalChildren)
            {
                child.Measure(availableSize);
                var desiredSize = child.DesiredSize;
                maxWith = Math.Max(maxWith, desiredSize.Width);
                maxHeight = Math.Max(maxHeight, desiredSize.Height);
            }

            // Example: children of 40x20 and 10x30 give 40x30, or 40x40 in square mode.
            var squareSize = Math.Max(maxWith, maxHeight);
            return UseSquareLayout ? new Size(squareSize, squareSize) : new Size(maxWith, maxHeight);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            if (InternalChildren.Count > 0)
            {
                foreach (UIElement child in InternalChildren)
                {
                    var location = GetLocation(child, finalSize);
                    child.Arrange(location);
                }
            }

            return finalSize;
        }

        private Rect GetLocation(UIElement child, Size finalSize)
        {
            if (!UseSquareLayout)
            {
                return new Rect(finalSize);
            }

            var enableSize = child.DesiredSize;
            // A child with zero width or height fills the whole area, which also keeps min away
            // from zero in the division below.
            if (enableSize.Width < double.Epsilon || enableSize.Height < double.Epsilon)
            {
                return new Rect(finalSize);
            }

            var min = Math.Min(enableSize.Width, enableSize.Height);
            var max = Math.Max(enableSize.Width, enableSize.Height);
            // Example: desired 40x20 gives min 20, max 40, scale 2 and size 80; in a 100x100 panel
            // the square sits at (10,10) with size 80x80.
            var scale = max / min;
            var size = max * scale;

            return new Rect((finalSize.Width - size) / 2, (finalSize.Height - size) / 2, size, size);
        }
    }
}
