/*
 * Defines two attached properties, a device icon and a status icon, that any DependencyObject can
 * carry. Both are typed as object, so they can hold anything. The static Set/Get pairs follow the
 * naming pattern XAML needs in order to use them as attached properties.
 */
using System.Windows;

namespace TelreRex.Client.Controls
{
    public class DeviceTreeHelper
    {
        /// <summary>
        /// Registered as attached, so each element stores its own value independently of its type.
        /// </summary>
        public static readonly DependencyProperty DeviceIconProperty =
            DependencyProperty.RegisterAttached(
              "DeviceIcon",
              typeof(object),
              typeof(DeviceTreeHelper),
              new PropertyMetadata(default));

        /// <summary>
        /// The element must not be null, since SetValue is called on it directly.
        /// </summary>
        public static void SetDeviceIcon(DependencyObject element, object value)
        {
            element.SetValue(DeviceIconProperty, value);
        }

        public static object GetDeviceIcon(DependencyObject element)
        {
            return element.GetValue(DeviceIconProperty);
        }

        /// <summary>
        /// Follows the same pattern as DeviceIcon, holding a second, independent object per
        /// element.
        /// </summary>
        public static readonly DependencyProperty StatusIconProperty =
            DependencyProperty.RegisterAttached(
              "StatusIcon",
              typeof(object),
              typeof(DeviceTreeHelper),
              new PropertyMetadata(default));

        public static void SetStatusIcon(DependencyObject element, object value)
        {
            element.SetValue(StatusIconProperty, value);
        }

        public static object GetStatusIcon(DependencyObject element)
        {
            return element.GetValue(StatusIconProperty);
        }
    }
}
