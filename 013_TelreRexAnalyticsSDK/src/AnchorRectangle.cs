namespace TelreRex.Analytics.SDK;

/// <summary>
/// An anchor of the shift detector: a rectangle in frame fractions with the id of its shape.
/// </summary>
public record AnchorRectangle(int ID, float X, float Y, float Width, float Height);
