/*
 * Shared event handler for the select-text behaviors. It selects all text in a TextBox,
 * PasswordBox or editable ComboBox, setting the caret to 0 first where the control has one.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;

namespace TelreRex.UICommon.Behavior;

public abstract class SelectTextBehavior : Behavior<Control>
{
    protected static void Handler(object sender, RoutedEventArgs e)
    {
        if (sender is ComboBox combo)
        {
            // A ComboBox's text box is looked up as the PART_EditableTextBox template part. If the
            // template has no such TextBox, nothing happens.
            if (combo.Template.FindName("PART_EditableTextBox", combo) is TextBox editableTextBox)
            {
                editableTextBox.CaretIndex = 0;
                editableTextBox.SelectAll();
            }
        }
        else if (sender is TextBox tb)
        {
            tb.CaretIndex = 0;
            tb.SelectAll();
        }
        else if (sender is PasswordBox passwordBox)
        {
            passwordBox.SelectAll();
        }
    }
}
