/*
 * Widget plugin that wires EmptyWidgetViewModel to its header and content views in WidgetTemplates
 * and registers a data template for it. Its descriptor, view-model type and priority of 10 are
 * fixed when the plugin is created.
 */
using Catel.IoC;
using TelreRex.Client.Models;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;
using TelreRex.Client.Views;
using TelreRex.UICommon;

namespace TelreRex.Client;

public class EmptyWidgetPlugin : IWidgetPlugin
{
    public void RegisterDependencies(IServiceLocator serviceLocator)
    {
        WidgetTemplates.Instance.AddHeaderTemplate<EmptyWidgetViewModel, EmptyWidgetHeaderView>();
        WidgetTemplates.Instance.AddContentTemplate<EmptyWidgetViewModel, EmptyWidgetView>();
        
        DataTemplateFactory.RegisterDataTemplate<EmptyWidgetViewModel, EmptyWidgetView>();
    }

    public WidgetDescriptor Descriptor { get; } = new EmptyWidgetDescriptor();

    public Type PluginViewModelType { get; } = typeof(EmptyWidgetViewModel);

    public int Priority { get; } = 10;
}
