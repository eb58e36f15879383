/*
 * A widget plugin supplies its descriptor, view model type and priority, and registers its
 * dependencies with Catel.
 */
using Catel.IoC;
using System;

namespace TelreRex.Client.SDK
{
    public interface IWidgetPlugin
    {
        WidgetDescriptor Descriptor { get; }

        Type PluginViewModelType { get; }

        int Priority { get; }

        void RegisterDependencies(IServiceLocator serviceLocator);
    }
}
