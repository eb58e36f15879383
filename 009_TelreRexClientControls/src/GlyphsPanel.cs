using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace TelreRex.Client.Controls
{
    /// <summary>
    /// Расширяет встроенной функционал панели WrapPanel, чтобы выводить информацию об одном 
    /// событии на одной строке, вычисляя ItemWidth панели в соответствии с шириной элементов строки с максимальной шириной
    /// </summary>
    public class GlyphsPanel : WrapPanel
    {
        /// <summary>
        /// Every column gets the width of the widest child. A single child takes the whole
        /// available width.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            if (InternalChildren.Count == 0)
            {
                return base.MeasureOverride(availableSize);
            }

            foreach (var item in InternalChildren)
            {
                ((UIElement)item).Measure(availableSize);
            }

            // For example, children 80, 120 and 95 wide give an ItemWidth of 120.
            var width = InternalChildren.Cast<UIElement>().Max(item => item.DesiredSize.Width);
            if (InternalChildren.Count == 1)
            {
                width = availableSize.Width;
            }

            // Infinity is not a valid ItemWidth, so an unconstrained single child keeps its own width.
            ItemWidth = double.IsPositiveInfinity(width) ? InternalChildren.Cast<UIElement>().Max(item => item.DesiredSize.Width) : width;

            return base.MeasureOverride(availableSize);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            if (InternalChildren.Count == 0)
            {
                return base.ArrangeOverride(finalSize);
            }

            // The calculation is repeated against the final size in case it differs from the
            // measured size.
            foreach (var item in InternalChildren)
            {
                ((UIElement)item).Measure(finalSize);
            }

            var width = InternalChildren.Cast<UIElement>().Max(item => item.DesiredSize.Width);

            if (InternalChildren.Count == 1)
            {
                width = finalSize.Width;
            }

            ItemWidth = double.IsPositiveInfinity(width) ? 0 : width;

            return base.ArrangeOverride(finalSize);
        }
    }
}
