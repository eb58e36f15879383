namespace TelreRex.Client.SDK;

/// <summary>
/// A person's gender as the face recognition estimates it; Undefined is another name of Unknown.
/// </summary>
public enum Gender
{
    Unknown = 0,
    Undefined = Unknown,
    Unspecified = Unknown,
    Male,
    Female,
    Man = Male,
    Women = Female
}
