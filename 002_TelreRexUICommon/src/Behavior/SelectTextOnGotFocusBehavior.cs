/*
 * Selects all text of the attached control each time it receives focus. The shared handler is
 * wired on attach and removed on detach.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;

namespace TelreRex.UICommon.Behavior;

public class SelectTextOnGotFocusBehavior : SelectTextBehavior
{
    protected override void OnAttached()
    {
        base.OnAttached();

        if (AssociatedObject != null)
        {
            AssociatedObject.GotFocus += Handler;
        }
    }

    protected override void OnDetaching()
    {
        if (AssociatedObject != null)
        {
            AssociatedObject.GotFocus -= Handler;
        }

        base.OnDetaching();
    }
}
