namespace TelreRex.Analytics.Core.Services;

/// <summary>
/// Миграция шаблонов лиц в рамках смены алгоритма распознавания лиц
/// </summary>
public interface IFaceRecognitionMigration
{
    /// <summary>
    /// Миграция шаблонов лиц
    /// </summary>
    Task<FaceMigrationProgressResult> MigrateFaceTemplatesAsync(IProgress<FaceMigrationProgressResult> progress, CancellationToken cancellationToken);

    /// <summary>
    /// Uses the same result type that MigrateFaceTemplatesAsync returns and reports, so a run's
    /// progress can be recorded with its status under migrationId.
    /// </summary>
    Task AddMigrationReport(
        string migrationId,
        string migrationDetail,
        FaceMigrationProgressResult report,
        MigrationStatus status,
        CancellationToken cancellationToken);
}
