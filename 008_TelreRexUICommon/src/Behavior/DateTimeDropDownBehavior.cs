/*
 * Closes a MahApps DateTimePicker's drop-down whenever its selected date and time change, so one
 * pick dismisses the popup; the handler is added when the behavior attaches and removed when it
 * detaches.
 */
using Microsoft.Xaml.Behaviors;
using MahApps.Metro.Controls;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace TelreRex.UICommon.Behavior;

public class DateTimeDropDownBehavior : Behavior<DateTimePicker>
{
    [SuppressMessage("Usage", "CA2213:Disposable fields should be disposed", Justification = "<Pending>")]
    protected override void OnAttached()
    {
        base.OnAttached();
        if (AssociatedObject is not null)
        {
            AssociatedObject.SelectedDateTimeChanged += DateTimePickerOnSelectedDateTimeChanged;
        }
    }

    protected override void OnDetaching()
    {
        if (AssociatedObject is not null)
        {
            AssociatedObject.SelectedDateTimeChanged -= DateTimePickerOnSelectedDateTimeChanged;
        }
        base.OnDetaching();
    }

    /// <summary>
    /// Static and reads the picker from sender, so one handler serves every attached picker, and
    /// detaching removes it because delegates to the same static method compare equal.
    /// </summary>
    private static void DateTimePickerOnSelectedDateTimeChanged(object sender, RoutedPropertyChangedEventArgs<DateTime?> e)
    {
        if (sender is not DateTimePicker picker)
        {
            return;
        }

        picker.IsDropDownOpen = false;
    }
}
