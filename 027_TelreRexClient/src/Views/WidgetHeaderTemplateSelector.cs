/*
 * Chooses a widget's header template from the shared WidgetTemplates registry, using EmptyTemplate
 * for null items or unregistered types.
 */
using System.Windows;
using System.Windows.Controls;

namespace TelreRex.Client.Views
{
    public class WidgetHeaderTemplateSelector : DataTemplateSelector
    {
        public DataTemplate? EmptyTemplate { get; set; }

        public override DataTemplate? SelectTemplate(object item, DependencyObject container)
        {
            if (item is null)
                return EmptyTemplate;

            var type = item.GetType();

            // The lookup is keyed by the item's runtime type, not by the declared type of the
            // binding.
            if (WidgetTemplates.Instance.TryGetHeaderTemplate(type, out var template))
                return template;

            return EmptyTemplate;
        }
    }
}
