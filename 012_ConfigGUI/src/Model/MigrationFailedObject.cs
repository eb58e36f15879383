using System;

namespace ConfigGUI.Model;

/// <summary>
/// Неудавшийся объект мигреции
/// </summary>
public abstract class MigrationFailedObject
{
    /// <summary>
    /// Идентификатор мигрируемого объекта
    /// </summary>
    public Guid Id { get; set; }

    /// <summary>
    /// Тип сущьности
    /// </summary>
    public string? ObjectType { get; set; }
}
