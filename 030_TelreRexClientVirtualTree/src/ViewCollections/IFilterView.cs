namespace TelreRex.Client.VirtualTree.ViewCollections;

public interface IFilterView
{
    Predicate<object> Filter { get; set; }
}
