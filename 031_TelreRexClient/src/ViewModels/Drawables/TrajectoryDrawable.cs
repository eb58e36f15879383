using System.Collections.Generic;
using System.Drawing;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// The path an object took, as the analytics followed it.
    /// </summary>
    public class TrajectoryDrawable : ShapeDrawable
    {
        public TrajectoryDrawable(IReadOnlyList<PointF> trajectory) : base(trajectory)
        {
        }

        protected override bool IsClosed => false;
    }
}
