using System;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// An event's overlay, shown up to a time after the event.
    /// </summary>
    public class LifetimeEventDrawable : LifetimeDrawable
    {
        public LifetimeEventDrawable(IDrawable drawable, DateTime lifetime) : base(drawable, lifetime)
        {
        }
    }
}
