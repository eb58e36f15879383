/*
 * Supplies a content control whose look comes from a default style keyed to its own type, which
 * the static constructor registers once.
 */
using System.Windows;
using System.Windows.Controls;

namespace TelreRex.Configurator.Controls
{
    public class WindowHeader : ContentControl
    {
        static WindowHeader()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(WindowHeader),
                new FrameworkPropertyMetadata(typeof(WindowHeader)));
        }
    }
}
