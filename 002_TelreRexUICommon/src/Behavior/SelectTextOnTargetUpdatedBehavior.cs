/*
 * Selects all text of the attached control whenever a binding on it pushes a value to the target.
 * WPF raises this event only for bindings with NotifyOnTargetUpdated set.
 */
using System.Windows;
using Microsoft.Xaml.Behaviors;

namespace TelreRex.UICommon.Behavior;

public class SelectTextOnTargetUpdatedBehavior : SelectTextBehavior
{
    protected override void OnAttached()
    {
        base.OnAttached();

        if (AssociatedObject != null)
        {
            AssociatedObject.TargetUpdated += Handler;
        }
    }

    protected override void OnDetaching()
    {
        if (AssociatedObject != null)
        {
            AssociatedObject.TargetUpdated -= Handler;
        }

        base.OnDetaching();
    }
}
