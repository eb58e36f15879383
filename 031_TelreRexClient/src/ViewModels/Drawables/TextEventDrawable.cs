using System;
using System.Windows;
using System.Windows.Media;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// A text that an integrated system sent for the channel, shown in the picture's corner.
    /// </summary>
    public class TextEventDrawable : IDrawable
    {
        public TextEventDrawable(string id, string text)
        {
            ID = id;
            Text = text;
        }

        public event EventHandler ReDraw;

        public string ID { get; }

        public string Text { get; }

        public void Render(DrawingContext dc, Size size, DpiScale dpiScale)
        {
            RegionDrawable.DrawText(dc, Text, new Point(8, 8), dpiScale);
        }
    }
}
