using System.ComponentModel;

namespace TelreRex.Client.VirtualTree.ViewCollections;

public interface IOrderedView
{
    SortDescriptionCollection SortDescriptions { get; }
}
