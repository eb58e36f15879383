namespace ConfigGUI.Model;

/// <summary>
/// Неудавшийся объект FaceObject для переноса
/// </summary>
public class FaceObjectMigrationFailed : MigrationFailedObject
{
    /// <summary>
    /// Идентификатор FaceObject
    /// </summary>
    public int FaceObjectId { get; set; }
    
    /// <summary>
    /// ObjectType is set to the class name so each failed object records its own kind.
    /// </summary>
    public FaceObjectMigrationFailed()
    {
        ObjectType = nameof(FaceObjectMigrationFailed);
    }
}
