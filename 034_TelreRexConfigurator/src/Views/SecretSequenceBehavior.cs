/*
 * Watches key presses on the attached control and sets the attached SequenceEntered flag on it to
 * true once the latest keys spell out Secret. Recent keys sit in a queue trimmed to Secret's
 * length, and each KeyDown compares their joined names with Secret.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace TelreRex.Configurator.Views;

public class SecretSequenceBehavior : Behavior<Control>
{
    public static readonly DependencyProperty SequenceEnteredProperty =
        DependencyProperty.RegisterAttached("SequenceEntered", typeof(bool), typeof(SecretSequenceBehavior));

    public static readonly DependencyProperty SecretProperty = DependencyProperty.Register(
        "Secret", typeof(string), typeof(SecretSequenceBehavior), new FrameworkPropertyMetadata(string.Empty));

    /// <summary>
    /// Recent keys in press order, oldest first.
    /// </summary>
    private readonly Queue<Key> _lastKeys = [];

    public static void SetSequenceEntered(DependencyObject element, bool value)
    {
        element.SetValue(SequenceEnteredProperty, value);
    }

    public static bool GetSequenceEntered(DependencyObject element)
    {
        return (bool)element.GetValue(SequenceEnteredProperty);
    }

    public string Secret
    {
        get => (string)GetValue(SecretProperty);
        set => SetValue(SecretProperty, value);
    }

    protected override void OnAttached()
    {
        AssociatedObject.KeyDown += AssociatedObject_KeyDown;

        base.OnAttached();
    }

    protected override void OnDetaching()
    {
        // Removes the handler added in OnAttached so the detached control stops calling this
        // behavior.
        AssociatedObject.KeyDown -= AssociatedObject_KeyDown;

        base.OnDetaching();
    }

    private void AssociatedObject_KeyDown(object sender, KeyEventArgs keyEventArgs)
    {
        var secret = Secret;
        _lastKeys.Enqueue(keyEventArgs.Key);
        // Trims to as many keys as Secret has characters; for "ABC", keys A,A,B,C leave A,B,C.
        while (_lastKeys.Count > secret.Length)
        {
            _lastKeys.Dequeue();
        }

        var detected = new StringBuilder();
        foreach (var key in _lastKeys)
        {
            // Appends each Key enum name, so a letter key adds one character such as "A".
            detected.Append(key);
        }

        if (detected.ToString() == secret)
        {
            // Clearing makes the next match require the whole sequence again.
            _lastKeys.Clear();
            SetSequenceEntered(AssociatedObject, true);
        }
    }
}
