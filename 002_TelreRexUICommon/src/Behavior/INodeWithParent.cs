/*
 * Describes a named node that links upward to its parent node.
 */
namespace TelreRex.UICommon.Behavior;

public interface INodeWithParent
{
    string Name { get; }
    INodeWithParent Parent { get; }
}
