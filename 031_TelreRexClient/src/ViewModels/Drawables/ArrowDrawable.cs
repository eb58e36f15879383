using System;
using System.Windows;
using System.Windows.Media;
using TelreRex.Client.SDK;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// A line of a wrong-direction detector, with a head at its end showing the forbidden direction.
    /// </summary>
    public class ArrowDrawable : ShapeDrawable
    {
        private const double HeadLength = 12;

        public ArrowDrawable(Polyline polyline) : base(polyline?.Points)
        {
        }

        protected override bool IsClosed => false;

        public override void Render(DrawingContext dc, Size size, DpiScale dpiScale)
        {
            base.Render(dc, size, dpiScale);
            if (Points.Count < 2)
                return;

            var end = RegionDrawable.Scale(Points[^1], size);
            var direction = end - RegionDrawable.Scale(Points[^2], size);
            if (direction.Length < double.Epsilon)
                return;

            direction.Normalize();
            var back = -direction * HeadLength;
            var side = new Vector(-direction.Y, direction.X) * (HeadLength / 2);
            dc.DrawLine(ShapePen, end, end + back + side);
            dc.DrawLine(ShapePen, end, end + back - side);
        }
    }
}
