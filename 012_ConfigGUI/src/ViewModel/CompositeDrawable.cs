using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace ConfigGUI.ViewModel;

/// <summary>
/// Draws a list of drawables in order over the video. The list is read at each render, so its
/// owner changes it in place and calls Invalidate to have it drawn again.
/// </summary>
public class CompositeDrawable : IDrawable
{
    private readonly IEnumerable<IDrawable> _drawables;

    public CompositeDrawable(IEnumerable<IDrawable> drawables)
    {
        _drawables = drawables ?? throw new ArgumentNullException(nameof(drawables));
    }

    public event EventHandler? ReDraw;

    public void Invalidate() => ReDraw?.Invoke(this, EventArgs.Empty);

    public void Render(DrawingContext dc, SizeF size, DpiScale dpiScale)
    {
        foreach (var drawable in _drawables.ToList())
            drawable?.Render(dc, size, dpiScale);
    }
}
