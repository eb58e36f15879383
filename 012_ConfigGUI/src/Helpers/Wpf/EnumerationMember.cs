namespace Config.GUI.Helpers.Wpf;

/// <summary>
/// One value of an enum as a list shows it: the value, its description and its place in the list.
/// </summary>
public class EnumerationMember
{
    public string Description { get; set; } = string.Empty;

    public int Index { get; set; }

    public object Value { get; set; } = null!;

    public override string ToString() => Description;
}
