using System;
using System.Collections.Generic;

namespace ConfigGUI.Model;

/// <summary>
/// Информация по Status = MigrationStatus.Completed | MigrationStatus.Failed | MigrationStatus.Cancelled
/// </summary>
public class MigrationDataReport : MigrationDataBase
{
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

    /// <summary>
    /// Дата последнего обновления <see cref="Status"/> миграции
    /// </summary>
    public DateTime? LastUpdate { get; set; }

    /// <summary>
    /// Объекты с ошибками переноса 
    /// </summary>
    public List<MigrationFailedObject>? FailedObjects { get; set; }
}
