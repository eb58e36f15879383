/*
 * Plugin entry for the wagon-number widget, parallel to the QR-code plugin: it registers the
 * tagged view model and EventControllerFactory, maps the header and content views, and declares
 * priority 400.
 */
using System;
using Catel.IoC;
using TelreRex.Client;
using TelreRex.Client.ViewModels;
using TelreRex.Client.SDK;
using TelreRex.EventFeed.ViewModels;
using TelreRex.EventFeed.Views;

namespace TelreRex.EventFeed
{
    public class WagonNumberPlugin : IWidgetPlugin
    {
        public void RegisterDependencies(IServiceLocator serviceLocator)
        {
            // The tag comes from this plugin's own Descriptor instance, so the view model resolves
            // under the key that the wagon descriptor carries.
            serviceLocator.RegisterTypeWithTag<Catel.MVVM.ViewModelBase, WagonNumberWidgetViewModel>(Descriptor.Tag);
            serviceLocator.RegisterType<EventControllerFactory>();

            WidgetTemplates.Instance.AddHeaderTemplate<WagonNumberWidgetViewModel, WagonNumberHeaderView>();
            WidgetTemplates.Instance.AddContentTemplate<WagonNumberWidgetViewModel, WagonNumberWidgetView>();
        }

        public WidgetDescriptor Descriptor { get; } = new WagonNumberWidgetDescriptor();

        public Type PluginViewModelType { get; } = typeof(WagonNumberWidgetViewModel);

        public int Priority { get; } = 400;
    }
}
