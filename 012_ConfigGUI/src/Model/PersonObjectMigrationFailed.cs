using System;

namespace ConfigGUI.Model;

/// <summary>
/// Неудавшийся объект PersonObject для переноса
/// </summary>
public class PersonObjectMigrationFailed : MigrationFailedObject
{
    /// <summary>
    /// Идентификатор PersonObject
    /// </summary>
    public Guid PersonObjectId { get; set; }
    
    /// <summary>
    /// ObjectType is set to the class name so each failed object records its own kind.
    /// </summary>
    public PersonObjectMigrationFailed()
    {
        ObjectType = nameof(PersonObjectMigrationFailed);
    }
}
