using System.Runtime.Serialization;

namespace TelreRex.Client.SDK;

/// <summary>
/// The saved state of one widget of a workspace. Each plug-in's widget derives from it and names its
/// descriptor, which is not saved but rebuilt on load.
/// </summary>
[DataContract(Namespace = "")]
public abstract class Widget : NotifyObject
{
    public abstract WidgetDescriptor Descriptor { get; }
}
