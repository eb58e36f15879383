// Namespaces that this assembly's files import without using any of their members; these
// declarations only make them exist.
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
