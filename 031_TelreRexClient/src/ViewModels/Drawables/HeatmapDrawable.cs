using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// A heat map laid half-transparent over the whole picture; a new map replaces the old.
    /// </summary>
    public class HeatmapDrawable : IDrawable
    {
        private BitmapSource _picture;

        public HeatmapDrawable(BitmapSource picture)
        {
            _picture = picture;
        }

        public event EventHandler ReDraw;

        public BitmapSource Picture
        {
            get => _picture;
            set
            {
                _picture = value;
                ReDraw?.Invoke(this, EventArgs.Empty);
            }
        }

        public void Render(DrawingContext dc, Size size, DpiScale dpiScale)
        {
            if (Picture == null)
                return;

            dc.PushOpacity(0.5);
            dc.DrawImage(Picture, new Rect(size));
            dc.Pop();
        }
    }
}
