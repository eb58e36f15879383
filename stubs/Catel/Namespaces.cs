// Stands in for Catel: namespaces that callers import without using any of their types. A namespace
// exists only through a type, so each holds this empty marker.
namespace Catel.Diagnostics
{
    internal static class NamespaceMarker
    {
    }
}

namespace Catel.Runtime.Serialization.Xml
{
    internal static class NamespaceMarker
    {
    }
}
