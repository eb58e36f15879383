// Stand-in for Microsoft.Xaml.Behaviors.Wpf (not served here): the untyped base of a behaviour.
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace Microsoft.Xaml.Behaviors;

/// <summary>
/// A piece of reusable interactivity that is attached to one element at a time, through
/// <see cref="Interaction.GetBehaviors"/>. It is a Freezable so that bindings on its own
/// dependency properties see the element's DataContext.
/// </summary>
public abstract class Behavior : Animatable
{
    private readonly Type _associatedType;
    private DependencyObject _associatedObject;

    internal Behavior(Type associatedType)
    {
        _associatedType = associatedType;
    }

    protected DependencyObject AssociatedObject => _associatedObject;

    /// <summary>
    /// Called after the behaviour is attached: hook the element's events here.
    /// </summary>
    protected virtual void OnAttached()
    {
    }

    /// <summary>
    /// Called before the behaviour is detached: unhook the element's events here.
    /// </summary>
    protected virtual void OnDetaching()
    {
    }

    internal void Attach(DependencyObject dependencyObject)
    {
        if (ReferenceEquals(dependencyObject, _associatedObject))
            return;
        if (_associatedObject != null)
            throw new InvalidOperationException($"{GetType().Name} is already attached to another element.");
        if (!_associatedType.IsInstanceOfType(dependencyObject))
            throw new InvalidOperationException($"{GetType().Name} attaches only to a {_associatedType.Name}, not to a {dependencyObject.GetType().Name}.");

        _associatedObject = dependencyObject;
        OnAttached();
    }

    internal void Detach()
    {
        if (_associatedObject == null)
            return;

        OnDetaching();
        _associatedObject = null;
    }

    protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType());

    // A behaviour holds event handlers and state, so it is never frozen.
    protected override bool FreezeCore(bool isChecking) => false;
}
