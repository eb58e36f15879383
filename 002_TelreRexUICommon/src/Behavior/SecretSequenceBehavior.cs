/*
 * Watches key presses on a control and, when the subclass's key array is typed in order, calls
 * SetSequenceEntered with true and stops listening. _currentKey counts how many keys of the array
 * have matched so far.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace TelreRex.UICommon.Behavior
{
    public abstract class SecretSequenceBehavior : Behavior<Control>
    {
        private int _currentKey;

        protected override void OnAttached()
        {
            base.OnAttached();
            if(AssociatedObject != null)
                AssociatedObject.KeyDown += AssociatedObject_KeyDown;
        }

        protected override void OnDetaching()
        {
            if (AssociatedObject != null)
                AssociatedObject.KeyDown -= AssociatedObject_KeyDown;
            base.OnDetaching();
        }

        private void AssociatedObject_KeyDown(object sender, KeyEventArgs keyEventArgs)
        {
            // A wrong key resets the count to 0 without being tested as a new first key. Example:
            // for the sequence A, B, typing A, A, B does not complete, because the second A resets
            // the count and B is then compared with A.
            if (keyEventArgs.Key == SecretSequence[_currentKey])
            {
                _currentKey++;
                if (_currentKey != SecretSequence.Length)
                    return;
                // After completion the handler unsubscribes itself, so the sequence is reported at
                // most once per attach.
                SetSequenceEntered(AssociatedObject, true);
                _currentKey = 0;
                if (AssociatedObject != null)
                    AssociatedObject.KeyDown -= AssociatedObject_KeyDown;
            }
            else
            {
                _currentKey = 0;
            }
        }

        protected abstract Key[] SecretSequence { get; }

        public abstract void SetSequenceEntered(DependencyObject element, bool value);
    }
}
