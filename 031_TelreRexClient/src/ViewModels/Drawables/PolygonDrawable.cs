using TelreRex.Client.SDK;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// An area of an area detector.
    /// </summary>
    public class PolygonDrawable : ShapeDrawable
    {
        public PolygonDrawable(Polygon polygon) : base(polygon?.Points)
        {
        }

        protected override bool IsClosed => true;
    }
}
