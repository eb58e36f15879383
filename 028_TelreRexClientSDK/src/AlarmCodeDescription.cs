/*
 * Describes an alarm code as an information field that adds a code value, which must not be null.
 */
namespace TelreRex.Client.SDK;

public class AlarmCodeDescription : InformationField
{
    public string CodeValue { get; }

    public AlarmCodeDescription(string id, string name, string description, string codeValue) : base(id, name, description)
    {
        CodeValue = codeValue ?? throw new ArgumentNullException(nameof(codeValue));
    }
}
