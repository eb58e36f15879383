namespace TelreRex.UICommon;

/// <summary>
/// A rectangle in doubles (left, top, width, height), without WPF's Rect.
/// </summary>
public readonly struct RectD(double x, double y, double width, double height) : IEquatable<RectD>
{
    private const double Tolerance = 1e-6;

    public double X { get; } = x;

    public double Y { get; } = y;

    public double Width { get; } = width;

    public double Height { get; } = height;

    /// <summary>
    /// Equal but for rounding: every value within a millionth of the other's.
    /// </summary>
    public bool AlmostEquals(RectD other) =>
        Math.Abs(X - other.X) < Tolerance && Math.Abs(Y - other.Y) < Tolerance
        && Math.Abs(Width - other.Width) < Tolerance && Math.Abs(Height - other.Height) < Tolerance;

    public bool Equals(RectD other) => X == other.X && Y == other.Y && Width == other.Width && Height == other.Height;

    public override bool Equals(object? obj) => obj is RectD other && Equals(other);

    public override int GetHashCode() => HashCode.Combine(X, Y, Width, Height);

    public static bool operator ==(RectD left, RectD right) => left.Equals(right);

    public static bool operator !=(RectD left, RectD right) => !left.Equals(right);
}
