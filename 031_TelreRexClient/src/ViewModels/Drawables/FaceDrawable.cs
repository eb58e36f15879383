using System.Windows;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// A face found in the frame.
    /// </summary>
    public class FaceDrawable : RegionDrawable
    {
        public FaceDrawable(string id, Rect region) : base(id, region)
        {
        }

        protected override string Label => null;
    }
}
