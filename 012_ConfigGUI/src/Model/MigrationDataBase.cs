namespace ConfigGUI.Model;

/// <summary>
/// Миграция данных
/// </summary>
public abstract class MigrationDataBase
{
    /// <summary>
    /// Идентификатор миграции
    /// </summary>
    public string? Id { get; set; }

    /// <summary>
    /// Статус задачи миграции
    /// </summary>
    public MigrationStatus Status { get; set; }

    /// <summary>
    /// Доступна ли миграция для запуска
    /// </summary>
    public bool IsAvailable { get; set; }
}
