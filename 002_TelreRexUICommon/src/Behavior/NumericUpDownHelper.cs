/*
 * Attached int property `MaxLength`, defaulting to 0, with the standard static Get/Set accessors
 * that WPF and XAML use to read and write it on any element.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace TelreRex.UICommon.Behavior;

/// <summary>
/// Хелпер для ограничения длины вводимого значения в NumericUpDown
/// </summary>
public static class NumericUpDownHelper 
{
    /// <summary>
    /// The attribute offers this property in the XAML designer only on `TextBoxBase` elements; it
    /// does not stop code from setting it on other objects.
    /// </summary>
    [AttachedPropertyBrowsableForType(typeof(TextBoxBase))]
    public static void SetMaxLength(DependencyObject element, int value) 
    {
        element.SetValue(MaxLengthProperty, value);
    }

    public static readonly DependencyProperty MaxLengthProperty =
        DependencyProperty.RegisterAttached("MaxLength", typeof(int), typeof(NumericUpDownHelper), new PropertyMetadata(0));

    [AttachedPropertyBrowsableForType(typeof(TextBoxBase))]
    public static int GetMaxLength(DependencyObject element) 
    {
        return (int)element.GetValue(MaxLengthProperty);
    }
}
