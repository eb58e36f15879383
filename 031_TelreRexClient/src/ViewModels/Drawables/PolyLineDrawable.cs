using TelreRex.Client.SDK;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// A line of a line-crossing detector.
    /// </summary>
    public class PolyLineDrawable : ShapeDrawable
    {
        public PolyLineDrawable(Polyline polyline) : base(polyline?.Points)
        {
        }

        protected override bool IsClosed => false;
    }
}
