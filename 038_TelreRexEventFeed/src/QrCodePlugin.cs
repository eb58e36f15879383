/*
 * Plugin entry for the QR-code widget: RegisterDependencies registers its view model under the
 * descriptor's tag, registers EventControllerFactory, and maps the view model to its header and
 * content views.
 */
using System;
using Catel.IoC;
using TelreRex.Client;
using TelreRex.Client.ViewModels;
using TelreRex.EventFeed.ViewModels;
using TelreRex.Client.SDK;
using TelreRex.EventFeed.Views;

namespace TelreRex.EventFeed
{
    public class QrCodePlugin : IWidgetPlugin
    {
        public void RegisterDependencies(IServiceLocator serviceLocator)
        {
            // The tagged registration lets the view model be resolved by the descriptor's tag.
            serviceLocator.RegisterTypeWithTag<Catel.MVVM.ViewModelBase, QrCodeWidgetViewModel>(Descriptor.Tag);
            serviceLocator.RegisterType<EventControllerFactory>();

            WidgetTemplates.Instance.AddHeaderTemplate<QrCodeWidgetViewModel, QrCodeHeaderView>();
            WidgetTemplates.Instance.AddContentTemplate<QrCodeWidgetViewModel, QrCodeWidgetView>();
        }

        public WidgetDescriptor Descriptor { get; } = new QrCodeWidgetDescriptor();

        public Type PluginViewModelType { get; } = typeof(QrCodeWidgetViewModel);

        /// <summary>
        /// Same priority value that WagonNumberPlugin uses.
        /// </summary>
        public int Priority { get; } = 400;
    }
}
