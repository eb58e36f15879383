/*
 * Registers the compound-events widget with the client: it exposes a descriptor, the view-model
 * type and a priority, and RegisterDependencies wires the view model, condition provider and views
 * into the service locator and template registry.
 */
using Catel.IoC;
using TelreRex.Client.SDK;
using TelreRex.Client;
using TelreRex.CompoundEvents.ViewModels;
using TelreRex.CompoundEvents.Views;
using TelreRex.ClientCore.Models;

namespace TelreRex.CompoundEvents;

public class CompoundEventsPlugin : IWidgetPlugin
{
    public WidgetDescriptor Descriptor { get; } = new CompoundEventsWidgetDescriptor();

    public Type PluginViewModelType { get; } = typeof(CompoundEventsWidgetViewModel);

    public int Priority { get; } = 300;

    public void RegisterDependencies(IServiceLocator serviceLocator)
    {
        // Registering the view model as a Catel ViewModelBase under the descriptor's tag lets a
        // lookup by that tag resolve this widget's view model.
        serviceLocator.RegisterTypeWithTag<Catel.MVVM.ViewModelBase, CompoundEventsWidgetViewModel>(Descriptor.Tag);
        serviceLocator.RegisterType<ICompoundEventsConditionProvider, CompoundEventsConditionProvider>();
        // The header and content templates map the view model to its two views, so the client
        // shows those views for this view model.
        WidgetTemplates.Instance.AddHeaderTemplate<CompoundEventsWidgetViewModel, CompoundEventsWidgetHeaderView>();
        WidgetTemplates.Instance.AddContentTemplate<CompoundEventsWidgetViewModel, CompoundEventsWidgetView>();
    }
}
