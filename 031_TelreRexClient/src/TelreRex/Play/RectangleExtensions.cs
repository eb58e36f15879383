using System.Drawing;

namespace TelreRex.Play
{
    /// <summary>
    /// Regions of analytics events come as System.Drawing rectangles; WPF draws System.Windows ones.
    /// </summary>
    public static class RectangleExtensions
    {
        public static System.Windows.Rect ToWpfRect(this RectangleF rectangle)
        {
            return new System.Windows.Rect(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
        }
    }
}
