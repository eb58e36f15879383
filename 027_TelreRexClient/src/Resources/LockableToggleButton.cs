/*
 * A toggle button that can be frozen: while LockToggle is true, the OnToggle override skips the
 * base call, so the checked state does not change.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls.Primitives;

namespace TelreRex.Client.Resources
{
    public class LockableToggleButton : ToggleButton
    {
        protected override void OnToggle()
        {
            // LockToggle defaults to false, so the button toggles normally until something sets
            // the property to true.
            if (!LockToggle)
                base.OnToggle();
        }

        public bool LockToggle
        {
            get => (bool)GetValue(LockToggleProperty);
            set => SetValue(LockToggleProperty, value);
        }
        public static readonly DependencyProperty LockToggleProperty =
            DependencyProperty.Register("LockToggle", typeof(bool),
                typeof(LockableToggleButton), new UIPropertyMetadata(false));
    }
}
