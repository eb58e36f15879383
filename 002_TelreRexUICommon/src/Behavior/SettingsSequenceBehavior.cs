/*
 * Supplies a fixed key sequence to its base behavior. The entered flag is stored in the
 * SequenceEntered attached property, which others read through GetSequenceEntered.
 */
using System.Windows;
using System.Windows.Input;

namespace TelreRex.UICommon.Behavior;

public class SettingsSequenceBehavior : SecretSequenceBehavior
{
    public static readonly DependencyProperty SequenceEnteredProperty =
        DependencyProperty.RegisterAttached("SequenceEntered", typeof(bool), typeof(SettingsSequenceBehavior));

    public static bool GetSequenceEntered(DependencyObject element)
    {
        return (bool) element.GetValue(SequenceEnteredProperty);
    }

    public override void SetSequenceEntered(DependencyObject element, bool value)
    {
        element.SetValue(SequenceEnteredProperty, value);
    }

    /// <summary>
    /// Five keys in a fixed order, three of them D.
    /// </summary>
    protected override Key[] SecretSequence { get; } =
    {
        Key.I, Key.D, Key.D, Key.Q, Key.D
    };
}
