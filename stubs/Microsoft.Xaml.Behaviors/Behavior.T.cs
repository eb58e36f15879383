// Stand-in for Microsoft.Xaml.Behaviors.Wpf (not served here): the typed base of a behaviour.
using System.Windows;

namespace Microsoft.Xaml.Behaviors;

/// <summary>
/// A behaviour that attaches only to elements of type <typeparamref name="T"/>.
/// </summary>
public abstract class Behavior<T> : Behavior where T : DependencyObject
{
    protected Behavior() : base(typeof(T))
    {
    }

    /// <summary>
    /// The element the behaviour is attached to, or null while it is detached.
    /// </summary>
    protected new T AssociatedObject => (T)base.AssociatedObject;
}
