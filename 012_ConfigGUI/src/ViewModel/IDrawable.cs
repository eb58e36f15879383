/*
 * Item drawn onto a WPF DrawingContext at a given size and DPI; it raises ReDraw to ask for a
 * repaint.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Media;

namespace ConfigGUI.ViewModel;

public interface IDrawable
{
    event EventHandler? ReDraw;
    void Render(DrawingContext dc, SizeF size, DpiScale dpiScale);
}
