using System.Windows.Markup;

namespace Config.GUI.Helpers.Wpf;

/// <summary>
/// The values of an enum, in declared order, as EnumerationMembers with their descriptions; in XAML
/// a list's items source, in code ProvideValues.
/// </summary>
public class EnumerationExtension : MarkupExtension
{
    public EnumerationExtension(Type enumType)
    {
        EnumType = enumType;
    }

    public Type EnumType { get; }

    /// <summary>
    /// Leaves out the values that have no [Description].
    /// </summary>
    public bool OnlyWithDescription { get; set; }

    public IReadOnlyList<EnumerationMember> ProvideValues()
    {
        var members = new List<EnumerationMember>();
        foreach (var value in Enum.GetValues(EnumType))
        {
            var description = EnumDescriptionHelper.GetOnlyDescription(EnumType, value);
            if (description == null && OnlyWithDescription)
                continue;

            members.Add(new EnumerationMember
            {
                Value = value,
                Description = description ?? value.ToString()!,
                Index = Convert.ToInt32(value)
            });
        }

        return members;
    }

    public override object ProvideValue(IServiceProvider serviceProvider) => ProvideValues();
}
