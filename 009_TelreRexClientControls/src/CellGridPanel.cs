using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using TelreRex.UICommon;

namespace TelreRex.Client.Controls
{
    /// <summary>
    /// Lays the cells of a video panel out on its cell grid: the child at an index takes the rectangle at the
    /// same index of <see cref="Rectangles"/> (a video panel's CellGrid.Rectangles, 0..1 of the whole panel).
    /// </summary>
    public class CellGridPanel : Panel
    {
        public static readonly DependencyProperty RectanglesProperty = DependencyProperty.Register(
            nameof(Rectangles), typeof(IReadOnlyList<RectD>), typeof(CellGridPanel),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange));

        public IReadOnlyList<RectD> Rectangles
        {
            get => (IReadOnlyList<RectD>)GetValue(RectanglesProperty);
            set => SetValue(RectanglesProperty, value);
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            var size = new Size(double.IsInfinity(availableSize.Width) ? 0 : availableSize.Width,
                double.IsInfinity(availableSize.Height) ? 0 : availableSize.Height);
            for (var i = 0; i < InternalChildren.Count; i++)
            {
                var rect = GetRect(i, size);
                InternalChildren[i].Measure(rect.Size);
            }

            return size;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            for (var i = 0; i < InternalChildren.Count; i++)
            {
                InternalChildren[i].Arrange(GetRect(i, finalSize));
            }

            return finalSize;
        }

        /// <summary>
        /// A child with no rectangle yet (the grid and the cells change one after the other) gets none.
        /// </summary>
        private Rect GetRect(int index, Size size)
        {
            if (Rectangles is not { } rectangles || index >= rectangles.Count)
            {
                return new Rect(0, 0, 0, 0);
            }

            var r = rectangles[index];
            return new Rect(r.X * size.Width, r.Y * size.Height, Math.Max(0, r.Width * size.Width), Math.Max(0, r.Height * size.Height));
        }
    }
}
