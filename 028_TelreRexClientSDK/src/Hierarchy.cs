namespace TelreRex.Client.SDK;

/// <summary>
/// Where an item sits in the tree: the names of its folders, outermost first.
/// </summary>
public class Hierarchy(IReadOnlyList<string> path)
{
    public IReadOnlyList<string> Path { get; } = path ?? [];

    /// <summary>
    /// One folder, e.g. the server's name for its channels.
    /// </summary>
    public static Hierarchy FromRoot(string root) => new([root]);

    public static Hierarchy Empty() => new([]);
}
