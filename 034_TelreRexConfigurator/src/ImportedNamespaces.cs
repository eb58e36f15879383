// Namespaces that this assembly's views import without using any of their members; a namespace
// exists only through a type, so each holds an empty marker.
namespace TelreRex.Configurator.Interfaces
{
    internal static class NamespaceMarker
    {
    }
}

namespace TelreRex.Configurator.Support.Validation
{
    internal static class NamespaceMarker
    {
    }
}

namespace TelreRex.Configurator.NetworkSettings.BindingConfiguration
{
    internal static class NamespaceMarker
    {
    }
}

namespace TelreRex.Configurator.ViewModels.Configurators.VideoServerSettings
{
    internal static class NamespaceMarker
    {
    }
}
