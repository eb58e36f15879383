namespace TelreRex.Client.VirtualTree.ViewCollections;

public enum FindDirection
{
    Next,
    Previous
}
