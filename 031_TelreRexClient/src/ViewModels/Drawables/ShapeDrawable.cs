using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Media;
using TelreRex.Client.SDK;
using Size = System.Windows.Size;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// Base of the overlays that draw a detector's lines or areas (frame coordinates, 0..1). Module
    /// is the detector the shape belongs to, when its owner tells.
    /// </summary>
    public abstract class ShapeDrawable : IDrawable
    {
        protected static readonly System.Windows.Media.Pen ShapePen = CreatePen();

        protected ShapeDrawable(IReadOnlyList<PointF> points)
        {
            Points = points ?? Array.Empty<PointF>();
        }

        public event EventHandler ReDraw;

        public IReadOnlyList<PointF> Points { get; }

        public AnalyticsModule Module { get; init; }

        protected abstract bool IsClosed { get; }

        public virtual void Render(DrawingContext dc, Size size, System.Windows.DpiScale dpiScale)
        {
            if (Points.Count < 2)
                return;

            var geometry = new StreamGeometry();
            using (var context = geometry.Open())
            {
                context.BeginFigure(RegionDrawable.Scale(Points[0], size), false, IsClosed);
                context.PolyLineTo(Points.Skip(1).Select(x => RegionDrawable.Scale(x, size)).ToList(), true, false);
            }

            geometry.Freeze();
            dc.DrawGeometry(null, ShapePen, geometry);
        }

        private static System.Windows.Media.Pen CreatePen()
        {
            var pen = new System.Windows.Media.Pen(System.Windows.Media.Brushes.DeepSkyBlue, 2);
            pen.Freeze();
            return pen;
        }
    }
}
