/*
 * A named, described group of codes, adding nothing to the base field.
 */
namespace TelreRex.Client.SDK;

public class CodesGroup : InformationField
{
    public CodesGroup(string id, string name, string description) : base(id, name, description)
    {
    }
}
