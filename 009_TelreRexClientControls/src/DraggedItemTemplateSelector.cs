/*
 * Picks the template for a dragged item by its runtime type. Pin and temperature-sensor drag infos
 * get their own templates, and anything else gets the default.
 */
using TelreRex.Client.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace TelreRex.Client.Controls
{
    public class DraggedItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate DefaultDataTemplate { get; set; }

        public DataTemplate PinDataTemplate { get; set; }

        public DataTemplate TemperatureSensorDataTemplate { get; set; }

        /// <summary>
        /// Type checks run in order, so an item matching both types would get the pin template. A
        /// null item or any other type falls through to DefaultDataTemplate, and each template is
        /// null until set.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is PinDragInfo)
            {
                return PinDataTemplate;
            }
            else if (item is TemperatureSensorDragInfo)
            {
                return TemperatureSensorDataTemplate;
            }

            return DefaultDataTemplate;
            
        }

    }
}
