using System.ComponentModel;

namespace Config.GUI.Helpers.Wpf;

/// <summary>
/// The text of an enum value's [Description].
/// </summary>
public static class EnumDescriptionHelper
{
    /// <summary>
    /// The description, or null when the value has none.
    /// </summary>
    public static string? GetOnlyDescription(Type enumType, object value)
    {
        var field = enumType.GetField(value.ToString()!);
        return field?.GetCustomAttributes(typeof(DescriptionAttribute), false)
            .OfType<DescriptionAttribute>()
            .FirstOrDefault()?.Description;
    }

    /// <summary>
    /// The description, or the value's name when it has none.
    /// </summary>
    public static string GetDescription(Type enumType, object value)
        => GetOnlyDescription(enumType, value) ?? value.ToString()!;
}
