namespace TelreRex.Client.SDK;

/// <summary>
/// Shared id, name and description of a described entity; id and name are required, description may
/// be null.
/// </summary>
public class InformationField
{
    public string ID { get; }
    
    /// <summary>
    /// Имя описания условия
    /// </summary>
    public string Name { get; protected set; }
    
    /// <summary>
    /// Подробное описание условия или null
    /// </summary>
    public string Description { get; protected set; }

    /// <summary>
    /// Id is fixed after construction, while Name and Description can be replaced by derived
    /// classes.
    /// </summary>
    protected InformationField(string id, string name, string description)
    {
        ID = id ?? throw new ArgumentNullException(nameof(id));

        Name = name ?? throw new ArgumentNullException(nameof(name));
        Description = description;
    }
}
