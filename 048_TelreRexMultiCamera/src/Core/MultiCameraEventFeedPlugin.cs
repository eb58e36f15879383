/*
 * Registers the multi-camera counting widget with the client's service locator and template
 * registry. Its view model is registered under the descriptor's tag, along with an event feed, a
 * controller factory and a condition provider. Header and content templates tie that view model to
 * its two views, and the descriptor, view-model type and priority identify the plugin to the host.
 */
using Catel.IoC;
using Catel.MVVM;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;
using TelreRex.ClientCore.Models;
using TelreRex.MultiCamera.ViewModels;
using TelreRex.MultiCamera.Views;
using System;

namespace TelreRex.MultiCamera.Core
{
    public class MultiCameraEventFeedPlugin : IWidgetPlugin
    {
        public void RegisterDependencies(IServiceLocator serviceLocator)
        {
            serviceLocator.RegisterTypeWithTag<ViewModelBase, MultiCameraWidgetViewModel>(Descriptor.Tag);

            // The feed is transient, so each resolve gets its own instance; the widget view model
            // that receives it disposes it when it closes.
            serviceLocator.RegisterType<EventFeed.ViewModels.IEventFeed, EventFeed.ViewModels.EventFeed>(RegistrationType.Transient);

            serviceLocator.RegisterType<EventControllerFactory>();

            serviceLocator.RegisterType<IClassCountingConditionProvider, ClassCountingConditionProvider>();

            Client.WidgetTemplates.Instance.AddHeaderTemplate<MultiCameraWidgetViewModel, MultiCameraHeaderView>();
            Client.WidgetTemplates.Instance.AddContentTemplate<MultiCameraWidgetViewModel, MultiCameraWidgetView>();
        }

        public WidgetDescriptor Descriptor { get; } = new MultiCameraWidgetDescriptor();

        public Type PluginViewModelType { get; } = typeof(MultiCameraWidgetViewModel);

        public int Priority { get; } = 750;
    }
}
