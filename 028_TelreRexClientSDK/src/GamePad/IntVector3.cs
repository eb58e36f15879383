namespace TelreRex.Client.SDK.GamePad;

/// <summary>
/// Three integer axes of a game pad reading.
/// </summary>
public struct IntVector3
{
    public int X { get; set; }

    public int Y { get; set; }

    public int Z { get; set; }

    /// <summary>
    /// The larger value of each axis.
    /// </summary>
    public IntVector3 MaxBetween(IntVector3 other) =>
        new() { X = Math.Max(X, other.X), Y = Math.Max(Y, other.Y), Z = Math.Max(Z, other.Z) };
}
