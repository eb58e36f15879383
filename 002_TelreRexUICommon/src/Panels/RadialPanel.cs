/*
 * Spaces children at equal angles around an ellipse centred in the panel. Each child is measured
 * with unlimited space so it reports its natural size. During arrange, each child is centred on
 * its point of the ellipse at its desired size.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace TelreRex.UICommon.Panels
{
    public class RadialPanel : Panel
    {
        protected override Size MeasureOverride(Size availableSize)
        {
            foreach (var child in Children)
            {
                ((UIElement)child).Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            }

            return base.MeasureOverride(availableSize);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            if (Children.Count == 0)
            {
                return finalSize;
            }

            var angle = 0.0;
            // The angle step is in radians; for example, 4 children give 90 degrees, which is π/2.
            var angleWith = (360.0 / Children.Count) * (Math.PI / 180);
            // The radii are the width and height divided by 2.4, so each child's centre stays
            // inside the panel's bounds.
            var a = finalSize.Width / 2.4;
            var b = finalSize.Height / 2.4;
            
            foreach (UIElement child in Children)
            {
                // Y is negated because screen Y grows downward, so the first child sits right of
                // centre and later ones go counterclockwise.
                var offset = new Point(Math.Cos(angle) * a, -Math.Sin(angle) * b);

                // Half the child's desired size is subtracted so the child is centred on the
                // ellipse point.
                Point point = new Point(finalSize.Width / 2 + offset.X - child.DesiredSize.Width / 2,
                    finalSize.Height / 2 + offset.Y - child.DesiredSize.Height / 2);

                child.Arrange(new Rect(point.X, point.Y, child.DesiredSize.Width, child.DesiredSize.Height));
                angle += angleWith;
            }
            return finalSize;
        }
    }
}
