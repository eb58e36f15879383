// Namespaces that this assembly's files import without using any of their members; a namespace
// exists only through a type, so each holds an empty marker.
namespace Configurator
{
    internal static class NamespaceMarker
    {
    }
}

namespace TelreRex.Configurator.ViewModels.ChannelSettings
{
    internal static class NamespaceMarker
    {
    }
}

namespace TelreRex.Base
{
    internal static class NamespaceMarker
    {
    }
}

namespace TelreRex.Base.Collections
{
    internal static class NamespaceMarker
    {
    }
}

namespace TelreRex.Base.DataBinding
{
    internal static class NamespaceMarker
    {
    }
}

namespace TelreRex.Configurator.Abstract
{
    internal static class NamespaceMarker
    {
    }
}

namespace TelreRex.UI.Collections
{
    internal static class NamespaceMarker
    {
    }
}
