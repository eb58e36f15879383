/*
 * Renders into a WPF DrawingContext at a given size and DPI, and raises ReDraw to ask for a
 * repaint.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace TelreRex.Client.ViewModels
{
    public interface IDrawable
    {
        event EventHandler ReDraw;

        void Render(DrawingContext dc, Size size, DpiScale dpiScale);
    }
}
