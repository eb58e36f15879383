/*
 * Pins a FrameworkElement to its MaxHeight at the top of its container when the container is
 * taller than that maximum plus vertical margins. Otherwise the element stretches with automatic
 * height. The container height arrives through an attached property whose change callback does all
 * the work.
 */
using System;
using System.Windows;
using Microsoft.Xaml.Behaviors;

namespace TelreRex.UICommon.Behavior
{
    public class SaveMaxHeightWithAlignTopFrameworkElementBehavior : Behavior<FrameworkElement>
    {
        public static readonly DependencyProperty ActualContainerHeightProperty =
        DependencyProperty.RegisterAttached("ActualContainerHeight", typeof(double), typeof(SaveMaxHeightWithAlignTopFrameworkElementBehavior), new PropertyMetadata((double)0, ActualContainerHeightChanged));

        public static double GetActualContainerHeight(DependencyObject obj)
        {
            return (double)obj.GetValue(ActualContainerHeightProperty);
        }

        public static void SetActualContainerHeight(DependencyObject obj, double value)
        {
            obj.SetValue(ActualContainerHeightProperty, value);
        }

        private static void ActualContainerHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is FrameworkElement itemView))
                return;
            var actualHeight = GetActualContainerHeight(itemView);
            var itemViewHeight = itemView.MaxHeight + itemView.Margin.Top + itemView.Margin.Bottom;
            // Example: MaxHeight 200 with margins of 10 at top and bottom gives 220. A container
            // of 300 fixes the height at 200 with top alignment, while a container of 220 or less
            // restores NaN height and stretching.
            if (actualHeight > itemViewHeight)
            {
                itemView.Height = itemView.MaxHeight;
                itemView.VerticalAlignment = VerticalAlignment.Top;
            }
            else
            {
                itemView.Height = Double.NaN;
                itemView.VerticalAlignment = VerticalAlignment.Stretch;
            }
        }

    }
}
