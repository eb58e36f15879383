// Stands in for Catel's Catel.Windows.Interactivity.BehaviorBase<T>: a behaviour whose attach and
// detach run Initialize and Uninitialize.
using System.Windows;
using Microsoft.Xaml.Behaviors;

namespace Catel.Windows.Interactivity;

public abstract class BehaviorBase<T> : Behavior<T> where T : FrameworkElement
{
    protected override void OnAttached()
    {
        base.OnAttached();
        Initialize();
    }

    protected override void OnDetaching()
    {
        Uninitialize();
        base.OnDetaching();
    }

    protected virtual void Initialize()
    {
    }

    protected virtual void Uninitialize()
    {
    }
}
