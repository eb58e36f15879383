namespace TelreRex.Analytics.Core.Types.Migration;

/// <summary>
/// Данные миграции.
/// </summary>
/// <param name="Id">Идентификатор миграции.</param>
/// <param name="Description">Описание миграции.</param>
/// <param name="Instance">Миграции сервиса.</param>
public record MigrationData(string Id, string Description, IServiceMigration Instance);
