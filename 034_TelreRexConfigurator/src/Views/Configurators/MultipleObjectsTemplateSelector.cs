/*
 * Picks the WPF data template for a selection of several objects. A ModelsList whose objects are
 * all video servers gets ServersTemplate, and one whose objects are all video channels gets
 * ChannelsTemplate. Anything else gets a shared blank template, including any item that is not a
 * ModelsList.
 */
using TelreRex.Configurator.SDK.Models;
using TelreRex.Configurator.SDK.Models.Channels;
using TelreRex.Configurator.SDK.Models.Servers;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace TelreRex.Configurator.Views.Configurators
{
    public class MultipleObjectsTemplateSelector : DataTemplateSelector
    {
        public DataTemplate ServersTemplate { get; set; }

        public DataTemplate ChannelsTemplate { get; set; }

        public override DataTemplate SelectTemplate(
            object item, DependencyObject container)
        {
            if (item is ModelsList list)
            {
                return SelectTemplateInternal(list.Objects);
            }

            return EmptyTemplate;
        }

        private DataTemplate SelectTemplateInternal(IReadOnlyList<object> objects)
        {
            // Servers are checked first, so an empty object list gets ServersTemplate, because All
            // returns true when there is nothing to test.
            if (objects.All(item => item is VideoServer))
            {
                return ServersTemplate;
            }

            if (objects.All(item => item is VideoChannel))
            {
                return ChannelsTemplate;
            }

            return EmptyTemplate;
        }

        /// <summary>
        /// A single blank template instance is shared by every selector.
        /// </summary>
        private static readonly DataTemplate EmptyTemplate = new DataTemplate();
    }
}
