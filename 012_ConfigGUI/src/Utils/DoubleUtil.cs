namespace ConfigGUI.Utils;

/// <summary>
/// Comparisons of sizes and coordinates that tolerate floating-point noise.
/// </summary>
public static class DoubleUtil
{
    private const double Tolerance = 1e-6;

    public static bool IsZero(double value) => Math.Abs(value) < Tolerance;

    public static bool Equals(double a, double b) => Math.Abs(a - b) < Tolerance;
}
