using System.Runtime.Serialization;

namespace TelreRex.Client.SDK;

/// <summary>
/// The layout of a workspace: the tree of its panes.
/// </summary>
[DataContract(Namespace = "")]
public class WorkspaceLayout
{
    [DataMember(Name = nameof(Split))]
    private GridSplit _split;

    public WorkspaceLayout(GridSplit split)
    {
        _split = split ?? throw new ArgumentNullException(nameof(split));
    }

    public GridSplit Split => _split;

    [OnDeserialized]
    private void OnDeserialized(StreamingContext context) => _split ??= GridSplit.CreateUnsplit();
}
