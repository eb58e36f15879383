namespace TelreRex.Analytics.Core;

public static partial class MergerType
{
    /// <summary>
    /// True for null and for a value type's default value (0, false, default struct).
    /// </summary>
    private static bool IsDefault(object? value)
    {
        if (value is null)
            return true;
        var type = value.GetType();
        return type.IsValueType && value.Equals(Activator.CreateInstance(type));
    }
}
