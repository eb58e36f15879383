namespace ConfigGUI.Model;

/// <summary>
/// Информация по Status = MigrationStatus.InProgress
/// </summary>
public class MigrationDataInfo : MigrationDataBase
{
    /// <summary>
    /// Описание миграции
    /// </summary>
    public string? Description { get; set; }

    /// <summary>
    /// Прогресс миграции в процентах
    /// </summary>
    public int Progress { get; set; }

    /// <summary>
    /// Общее количество объектов
    /// </summary>
    public int TotalObjectsCount { get; set; }

    /// <summary>
    /// Количество успешно перенесённых объектов
    /// </summary>
    public int SuccessfulObjectsCount { get; set; }

    /// <summary>
    /// Количество неудачных объектов
    /// </summary>
    public int FailedObjectsCount { get; set; }
}
