/*
 * Wraps another IDrawable, forwarding rendering and ReDraw subscriptions to it. It adds an
 * optional expiry time and a check of whether the wrapped drawable carries a given object id.
 */
using System.Windows;
using System.Windows.Media;

namespace ConfigGUI.ViewModel;

public class LifetimeDrawable: IDrawable
{
    private readonly IDrawable _drawable;
    private readonly DateTime _lifetime;
    /// <summary>
    /// DateTime.MinValue marks "no lifetime", so a wrapper built without a time is never actual. A
    /// timestamp equal to the lifetime still counts; one tick later does not.
    /// </summary>
    public bool IsActual(DateTime timestamp) => _lifetime != DateTime.MinValue && timestamp <= _lifetime;

    public LifetimeDrawable(IDrawable drawable, DateTime lifetime)
    {
        _drawable = drawable;
        _lifetime = lifetime;
    }

    public LifetimeDrawable(IDrawable drawable) : this(drawable, DateTime.MinValue)
    {
    }

    public event EventHandler ReDraw
    {
        // Handlers are attached to the wrapped drawable itself; the wrapper keeps no list of its
        // own.
        add => _drawable.ReDraw += value;
        remove => _drawable.ReDraw -= value;
    }

    public void Render(DrawingContext dc, System.Drawing.SizeF size, DpiScale dpiScale)
    {
        _drawable.Render(dc, size, dpiScale);
    }

    /// <summary>
    /// Only FaceDrawer and ObjectDrawable carry an id; any other wrapped type never matches.
    /// </summary>
    public bool IsIdentityObject(string objectId)
    {
        if (_drawable is FaceDrawer faceDrawer)
            return faceDrawer.ObjectId == objectId;

        if (_drawable is ObjectDrawable objectDrawable)
            return objectDrawable.ObjectId == objectId;

        return false;
    }
}
