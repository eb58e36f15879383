// Namespaces that this assembly's files, and those of 034 and 036, import without using any of
// their members; these declarations only make them exist. A namespace that other assemblies import
// exists for them only through a type, so those hold an empty marker.
namespace TelreRex.Configurator.SDK.Logging
{
    internal static class NamespaceMarker
    {
    }
}

namespace TelreRex.Configurator.SDK.UI
{
    internal static class NamespaceMarker
    {
    }
}

namespace TelreRex.Configurator.SDK.Options
{
    internal static class NamespaceMarker
    {
    }
}

namespace TelreRex.Configurator.SDK.Diagnostics
{
}

namespace TelreRex.Configurator.SDK.Infrastructure
{
}

namespace TelreRex.Configurator.SDK.Annotations.Channels.Settings
{
}

namespace TelreRex.Configurator.SDK.Models.Exceptions
{
}

namespace TelreRex.Configurator.SDK.Models.Channels.Settings.Onvif
{
}

namespace TelreRex.Common.Models.Servers
{
}

namespace TelreRex.Primitives
{
}

namespace TelreRex.Settings.Media
{
}

namespace TelreRex.Enterprise.Domain.Shared.Common
{
}

namespace TelreRex.Enterprise.Domain.Shared.Api.ONVIF
{
}
