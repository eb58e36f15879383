/*
 * Selection behaviours a selector can use; backed by int, with Multiple as zero.
 */
namespace TelreRex.Client.VirtualTree.ViewCollections
{
    public enum SelectorMode
        : int
    {
        Multiple
        , Single
        , Extended
        , SingleItemHighlighted
    }
}
