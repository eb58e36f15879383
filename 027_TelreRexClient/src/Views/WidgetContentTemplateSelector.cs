using System.Windows;
using System.Windows.Controls;

namespace TelreRex.Client.Views
{
    /// <summary>
    /// The view of a widget's content: the template that its plug-in registered for the view
    /// model's type (WidgetTemplates.AddContentTemplate).
    /// </summary>
    public class WidgetContentTemplateSelector : DataTemplateSelector
    {
        public DataTemplate? EmptyTemplate { get; set; }

        public override DataTemplate? SelectTemplate(object item, DependencyObject container)
        {
            if (item is not null && WidgetTemplates.Instance.TryGetContentTemplate(item.GetType(), out var template))
                return template;

            return EmptyTemplate;
        }
    }
}
