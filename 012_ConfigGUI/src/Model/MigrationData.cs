using System;

namespace ConfigGUI.Model;

/// <summary>
/// Информация о миграции
/// </summary>
public class MigrationData : MigrationDataBase
{
    /// <summary>
    /// Описание миграции
    /// </summary>
    public string? Description { get; set; }

    /// <summary>
    /// Дата последнего обновления <see cref="Status"/> миграции
    /// </summary>
    public DateTime? LastUpdate { get; set; }
}
