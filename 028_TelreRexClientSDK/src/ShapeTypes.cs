namespace TelreRex.Client.SDK;

public static class ShapeTypes
{
    public static ShapeType Nothing { get; } = new(nameof(Nothing));

    public static ShapeType Triangle { get; } = new(nameof(Triangle));

    public static ShapeType Quadrangle { get; } = new(nameof(Quadrangle));

    public static ShapeType Circle { get; } = new(nameof(Circle));
}
