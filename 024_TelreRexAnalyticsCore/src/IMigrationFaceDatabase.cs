/*
 * Declares the storage side of face migration. It lists person ids and face object ids while
 * excluding the given engines, loads face objects with photos for chosen ids, writes migrated face
 * objects and persons, and stores and lists migration reports.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Analytics.Core;

public interface IMigrationFaceDatabase
{
    Task<IReadOnlyList<Guid>> GetAllPersonsIdsExcludeEnginesAsync(
        string[] excludeEngines,
        CancellationToken cancellationToken);

    /// <summary>
    /// Face objects are keyed by int ids here, while persons use Guid ids.
    /// </summary>
    Task<IReadOnlyList<int>> GetAllFaceObjectIdsExcludeEnginesAsync(
        string[] excludeEngines,
        CancellationToken cancellationToken);

    Task<IReadOnlyList<ObjectDataInfo>> GetFaceObjectWithPhotoAsync(
        IReadOnlyList<int> ids,
        CancellationToken cancellationToken);

    Task MigrateFaceObject(
        IReadOnlyList<ObjectDataInfo> objectDataInfos,
        CancellationToken cancellationToken);

    Task MigratePerson(
        IReadOnlyList<MigrateIdentifiedPersonRequest> objectDataInfos,
        CancellationToken cancellationToken);

    Task AddFaceMigrationsReport(
        ServiceMigrationReport serviceMigrationReport,
        CancellationToken cancellationToken);

    /// <summary>
    /// needDetail is passed through to choose how much of each report is returned.
    /// </summary>
    Task<IReadOnlyList<ServiceMigrationReport>> GetAllMigrationReports(
        bool needDetail,
        CancellationToken cancellationToken);

    /// <summary>
    /// Answers with a bool for the engine named by includeEngine.
    /// </summary>
    Task<bool> GetAvailableFaceMigration(
        string includeEngine,
        CancellationToken cancellationToken);
}
