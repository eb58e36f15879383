/*
 * Keeps text typed into a NumericUpDown's inner PART_TextBox within the control's Minimum to
 * Maximum range and removes minus signs by rewriting the text as its absolute value. The text box
 * is looked up only in the Loaded handler, and looked up again in OnDetaching to remove the same
 * handlers. A blank box is set to "0" when it loses focus.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using MahApps.Metro.Controls;
using Microsoft.Xaml.Behaviors;

namespace TelreRex.UICommon.Behavior
{
    /// <summary>
    /// Ограничение ввода от <see cref="NumericUpDown.Minimum"/> до <see cref="NumericUpDown.Maximum"/>
    /// </summary>
    public class NumericUpDownStrictLimitationBehavior : Behavior<NumericUpDown>
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            if (AssociatedObject != null)
                AssociatedObject.Loaded += AssociatedObjectOnLoaded;
        }

        protected override void OnDetaching()
        {
            if (AssociatedObject != null)
            {
                AssociatedObject.Loaded -= AssociatedObjectOnLoaded;

                var child = AssociatedObject.FindChild<TextBox>("PART_TextBox");
                child.TextChanged -= TextBox_TextChanged;
                child.LostFocus -= TextBox_LostFocus;
            }

            base.OnDetaching();
        }

        private void AssociatedObjectOnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            var child = AssociatedObject.FindChild<TextBox>("PART_TextBox");
            child.TextChanged += TextBox_TextChanged;
            child.LostFocus += TextBox_LostFocus;
        }

        private static void TextBox_LostFocus(object sender, RoutedEventArgs routedEventArgs)
        {
            var control = (TextBox)sender;

            // если пусто, то ставим ноль
            if (string.IsNullOrWhiteSpace(control.Text))
                control.Text = "0";
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs textChangedEventArgs)
        {
            var control = (TextBox)sender;

            var text = control.Text;
            // Parsing uses the current culture while replacements are written with the invariant
            // culture; text that does not parse is left unchanged.
            if (double.TryParse(text, out var value))
            {
                if (value > AssociatedObject.Maximum)
                    control.Text = AssociatedObject.Maximum.ToString(CultureInfo.InvariantCulture);
                else if (value < AssociatedObject.Minimum)
                    control.Text = AssociatedObject.Minimum.ToString(CultureInfo.InvariantCulture);
                
                // This tests the original text, so it runs after clamping and overwrites it. With
                // Minimum 0 and input "-5", the text first becomes "0", then "5". Each assignment
                // raises TextChanged again, so the new text is re-checked.
                if (text.Contains("-"))
                    control.Text = Math.Abs(value).ToString(CultureInfo.InvariantCulture);
            }
        }
    }
}
