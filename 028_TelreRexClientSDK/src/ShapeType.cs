namespace TelreRex.Client.SDK;

/// <summary>
/// The shape in which a counting detector draws the objects it counts (ShapeTypes holds them).
/// </summary>
public sealed class ShapeType
{
    internal ShapeType(string name)
    {
        Name = name;
    }

    public string Name { get; }

    public override string ToString() => Name;
}
