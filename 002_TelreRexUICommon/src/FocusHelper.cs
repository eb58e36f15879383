/*
 * Provides an attached boolean property that, when set to true on a FrameworkElement, gives that
 * element keyboard focus each time it raises Loaded. Changing the property attaches or detaches
 * one shared static Loaded handler. That handler queues the focus call on the element's
 * dispatcher.
 */
using System.Windows;
using System.Windows.Input;

namespace TelreRex.UICommon
{
    public static class FocusHelper
    {
        public static readonly DependencyProperty FocusOnLoadedProperty =
            DependencyProperty.RegisterAttached(
                "FocusOnLoaded",
                typeof(bool),
                typeof(FocusHelper),
                new PropertyMetadata(false, OnFocusOnLoadedChanged));

        public static void SetFocusOnLoaded(FrameworkElement element, bool value)
        {
            element.SetValue(FocusOnLoadedProperty, value);
        }

        public static bool GetFocusOnLoaded(FrameworkElement element)
        {
            return (bool)element.GetValue(FocusOnLoadedProperty);
        }

        private static void OnFocusOnLoadedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only FrameworkElement has the Loaded event used here, so on any other object the
            // value is stored but has no effect.
            if (d is not FrameworkElement fe)
                return;

            if (GetFocusOnLoaded(fe))
            {
                // Removing the handler before adding it keeps exactly one subscription even if the
                // property is set to true again, so focus is not requested twice for one Loaded.
                fe.Loaded -= Fe_Loaded;
                fe.Loaded += Fe_Loaded;
            }
            else
            {
                fe.Loaded -= Fe_Loaded;
            }
        }

        private static void Fe_Loaded(object sender, RoutedEventArgs e)
        {
            // Dispatch once so Loaded finishes layout before we steal focus.
            var fe = (FrameworkElement)sender;

            // Input priority is lower than Render and Loaded, so work already queued at those
            // priorities runs before the focus call.
            fe.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                Keyboard.Focus(fe);

                // If element is not focusable (e.g. Label), move focus onward instead
                if (!fe.Focusable)
                    fe.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }),
            System.Windows.Threading.DispatcherPriority.Input);
        }
    }
}
