using System;
using System.Windows;
using System.Windows.Media;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// Wraps a drawable with the time up to which it is shown. Without a time (MinValue) it is
    /// never actual, so it lasts only until the next frame is drawn.
    /// </summary>
    public class LifetimeDrawable : IDrawable
    {
        private readonly IDrawable _drawable;
        private readonly DateTime _lifetime;

        public LifetimeDrawable(IDrawable drawable, DateTime lifetime)
        {
            _drawable = drawable ?? throw new ArgumentNullException(nameof(drawable));
            _lifetime = lifetime;
        }

        public LifetimeDrawable(IDrawable drawable) : this(drawable, DateTime.MinValue)
        {
        }

        public IDrawable Drawable => _drawable;

        public bool IsActual(DateTime timestamp) => _lifetime != DateTime.MinValue && timestamp <= _lifetime;

        public event EventHandler ReDraw
        {
            add => _drawable.ReDraw += value;
            remove => _drawable.ReDraw -= value;
        }

        public void Render(DrawingContext dc, Size size, DpiScale dpiScale)
        {
            _drawable.Render(dc, size, dpiScale);
        }
    }
}
