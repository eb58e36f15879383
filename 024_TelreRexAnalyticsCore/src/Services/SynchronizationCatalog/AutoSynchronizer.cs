/*
 * Keeps the local license-plate repository's car models, colors and cars in line with an external
 * entity catalog, either as a full reconciliation or one notification at a time. SyncAsync runs
 * three passes in a fixed order: models, then colors, then cars. Each pass reads both sides,
 * splits the IDs into add, update and delete sets, and sends each set through BatchProcessAsync
 * with the matching repository call. Cars are fetched page by page, and which ones to delete is
 * decided only after paging ends. The single-entity Insert/Update/Delete methods catch every
 * exception and log a warning instead of rethrowing; the only shared state is the three injected
 * dependencies.
 */
using Microsoft.Extensions.Logging;
using TelreRex.Common;
using TelreRex.EntityCatalog.SDK;
using TelreRex.EntityCatalog.SDK.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Analytics.Core.Services.SynchronizationCatalog
{
    /// <summary>
    /// Owns no data of its own: every method reads from the catalog client and/or the repository
    /// and writes through the repository.
    /// </summary>
    internal class AutoSynchronizer
    {
        public AutoSynchronizer(IEntityCatalogClient catalogClient,
            ILicensePlateRepository repository,
            ILogger logger)
        {
            mCatalogClient = catalogClient;
            mRepository = repository;
            mLogger = logger;
        }

        /// <summary>
        /// The passes are awaited one after another, so if one throws (for example, when a catalog
        /// listing fails), the later passes do not run.
        /// </summary>
        public async Task SyncAsync(CancellationToken cancellationToken)
        {
            await SyncCarModelsAsync(cancellationToken);
            await SyncCarColorsAsync(cancellationToken);
            await SyncCarsAsync(cancellationToken);
        }

        async Task SyncCarModelsAsync(CancellationToken cancellationToken)
        {
            // Taken first so the logged duration covers both fetches and all three batches.
            var start = DateTime.UtcNow;

            var externalCarModels = await mCatalogClient.ListAutoModelsAsync(cancellationToken);

            var existsCarModels = await mRepository.GetAllCarModelsAsync(cancellationToken);
            var externalCarModelsIds = externalCarModels.Select(m => m.Id).ToList();
            var existsCarModelsIds = existsCarModels.Select(m => m.ID).ToList();

            // Example: catalog {A,B,C} and repository {B,C,D} give toAdd {A}, toUpdate {B,C} and
            // toDelete {D}. Every ID present on both sides is re-sent as an edit, whether or not
            // its data changed.
            var toAdd = externalCarModelsIds.Except(existsCarModelsIds).ToArray();
            var toUpdate = externalCarModelsIds.Intersect(existsCarModelsIds).ToArray();
            var toDelete = existsCarModelsIds.Except(externalCarModelsIds).ToArray();

            var inserted = 0;
            // Adds whatever count BatchProcessAsync returns for the add batch; the brand argument
            // is always sent as an empty string, with the catalog name as the model.
            inserted += await externalCarModels
                .Where(c => toAdd.Contains(c.Id))
                .Select(x => CarModelRequest.Create(x.Id, string.Empty, x.Name))
                .BatchProcessAsync(mRepository.AddCarModelAsync, cancellationToken, mLogger);

            var updated = 0;
            updated += await externalCarModels
                .Where(c => toUpdate.Contains(c.Id))
                .Select(x => CarModelRequest.Create(x.Id, string.Empty, x.Name))
                .BatchProcessAsync(mRepository.EditCarModelAsync, cancellationToken, mLogger);

            // Deletions need only the ID, wrapped in a DeleteRequest built with an UnknownUser.
            var deleted = await toDelete
                .Select(x => new DeleteRequest(new UnknownUser()) { ID = x })
                .BatchProcessAsync(mRepository.DeleteCarModelAsync, cancellationToken, mLogger);

            // D is the elapsed wall-clock time in seconds since start.
            mLogger.LogInformation("Full Sync CarModels: {D}s. Inserted: {Inserted}, Updated: {Updated}, Deleted: {Deleted}",
                (DateTime.UtcNow - start).TotalSeconds, inserted, updated, deleted);
        }

        async Task SyncCarColorsAsync(CancellationToken cancellationToken)
        {
            var start = DateTime.UtcNow;

            var externalCarColors = await mCatalogClient.ListAutoColorsAsync(cancellationToken);

            var existsCarColors = await mRepository.GetAllCarColorsAsync(cancellationToken);
            var externalCarColorsIds = externalCarColors.Select(m => m.Id).ToList();
            var existsCarColorsIds = existsCarColors.Select(m => m.ID).ToList();

            // Same three-way split as for models, keyed on color ID.
            var toAdd = externalCarColorsIds.Except(existsCarColorsIds).ToArray();
            var toUpdate = externalCarColorsIds.Intersect(existsCarColorsIds).ToArray();
            var toDelete = existsCarColorsIds.Except(externalCarColorsIds).ToArray();

            var inserted = 0;
            // The catalog sends the color as a text value that ParseHexColor converts before it is
            // stored.
            inserted += await externalCarColors
                .Where(c => toAdd.Contains(c.Id))
                .Select(x => EditCarColorRequest.Create(x.Id, x.Value.ParseHexColor(), x.Name))
                .BatchProcessAsync(mRepository.AddCarColorAsync, cancellationToken, mLogger);

            var updated = 0;
            updated += await externalCarColors
                .Where(c => toUpdate.Contains(c.Id))
                .Select(x => EditCarColorRequest.Create(x.Id, x.Value.ParseHexColor(), x.Name))
                .BatchProcessAsync(mRepository.EditCarColorAsync, cancellationToken, mLogger);

            var deleted = await toDelete
                .Select(x => new DeleteRequest(new UnknownUser()) { ID = x })
                .BatchProcessAsync(mRepository.DeleteCarColorAsync, cancellationToken, mLogger);

            mLogger.LogInformation("Full Sync CarColors: {D}s. Inserted: {Inserted}, Updated: {Updated}, Deleted: {Deleted}",
                (DateTime.UtcNow - start).TotalSeconds, inserted, updated, deleted);
        }

        async Task SyncCarsAsync(CancellationToken cancellationToken)
        {
            var start = DateTime.UtcNow;

            int inserted = 0, updated = 0;

            var page = 1;
            var hasMore = true;
            // Collects the ID of every car seen on any page; after paging, this set decides which
            // local cars are deleted.
            var processedIds = new HashSet<Guid>();

            // A single snapshot taken before paging; each page's add/update split compares against
            // it, not against cars written on earlier pages.
            var existingCars = await mRepository.GetAllCarsAsync(["groups", "models"], cancellationToken);
            var existsCarsIds = existingCars.Select(m => m.ID).ToList();

            // The loop stops on the last page, on an empty page, or once cancellation is
            // requested; the delete step below still runs afterwards with the same token.
            while (hasMore && !cancellationToken.IsCancellationRequested)
            {
                // Pages are numbered from 1 and hold PageSize (100) cars, sorted by updated_at,
                // newest first.
                var options = new TelreRex.EntityCatalog.SDK.Models.ListAutosOptions(page, PageSize, "updated_at", "desc");
                var response = await mCatalogClient.ListAutosAsync(options, cancellationToken);
                // A null or empty Items list ends paging even if TotalPages says more remain.
                if (response.Items == null || response.Items.Count == 0)
                    break;

                var externalCarIds = response.Items.Select(m => m.Id).ToList();
                var toAdd = externalCarIds.Except(existsCarsIds).ToArray();
                var toUpdate = externalCarIds.Intersect(existsCarsIds).ToArray();

                // Recorded before the batches run, so a car counts as seen even if its add or edit
                // fails.
                processedIds.UnionWith(response.Items.Select(p => p.Id));

                var batch = response.Items;
                inserted += await batch
                    .Where(c => toAdd.Contains(c.Id))
                    .Select(CreateCarRequest)
                    .BatchProcessAsync(mRepository.AddCarAsync, cancellationToken, mLogger);

                updated += await batch
                    .Where(c => toUpdate.Contains(c.Id))
                    .Select(CreateCarRequest)
                    .BatchProcessAsync(mRepository.EditCarAsync, cancellationToken, mLogger);

                // Example: on page 3 of 3, Page < TotalPages is false and the loop ends; on page 2
                // of 3 it continues with page 3.
                hasMore = response.Page < response.TotalPages;
                page++;
            }

            // Local cars whose IDs never showed up on any fetched page are removed. Example:
            // repository {X,Y} with pages returning only {X} deletes Y.
            var toDelete = existsCarsIds.Except(processedIds).ToArray();
            var deleted = await toDelete
                .Select(x => new DeleteRequest(new UnknownUser()) { ID = x })
                .BatchProcessAsync(mRepository.DeleteCarAsync, cancellationToken, mLogger);

            // Total is the number of distinct car IDs seen across all pages.
            mLogger.LogInformation("Full Sync Cars: {D}s. Inserted: {Inserted}, Updated: {Updated}, Deleted: {Deleted}, Total:{Total}",
                (DateTime.UtcNow - start).TotalSeconds, inserted, updated, deleted, processedIds.Count);

        }

        /// <summary>
        /// Shared by the full sync and InsertAutoAsync. Model, color and owner may be missing and
        /// then map to null IDs, but Country is read directly, so it must be present.
        /// </summary>
        static CarInfoEditRequest CreateCarRequest(AutoResponse src)
        {
            return new CarInfoEditRequest(new UnknownUser())
            {
                ID = src.Id,
                Groups = ConvertCarGroup(src.Groups),
                CarInformation = new CarInformation
                {
                    Country = src.Country.Code,
                    Number = src.Number,
                    ModelId = src.Model?.Id,
                    ColorId = src.Color?.Id,
                    OwnerId = src.Owner?.Id,
                }
            };
        }

        /// <summary>
        /// Each group keeps its ID and name, and its text color is parsed with ParseHexColor; the
        /// source collection must not be null.
        /// </summary>
        private static List<CarGroup> ConvertCarGroup(IReadOnlyCollection<GroupResponse> srcGroups)
        {
            return srcGroups.Select(x => new CarGroup
            {
                ID = x.Id,
                Color = x.Color.ParseHexColor(),
                Name = x.Name
            }).ToList();
        }

        /// <summary>
        /// Errors, including repository failures, are logged as warnings with the car ID and are
        /// not passed to the caller.
        /// </summary>
        public async Task InsertAutoAsync(AutoResponse notificationAuto, CancellationToken lifeTimeToken)
        {
            try
            {
                var request = CreateCarRequest(notificationAuto);

                await mRepository.AddCarAsync(request, lifeTimeToken);
            }
            catch (Exception e)
            {
                mLogger.LogWarning(e, "Failed real-time sync for Auto {AutoId}", notificationAuto.Id);
            }
        }

        public async Task UpdateAutoAsync(Guid autoId, AutoChangeSet notificationAutoChanges, CancellationToken lifeTimeToken)
        {
            try
            {
                // A car missing from the repository raises ArgumentException, which the catch
                // below turns into a warning, so no edit is sent.
                var existCar = await mRepository.GetCarAsync(autoId, lifeTimeToken) ??
                    throw new ArgumentException($"Auto '{autoId}' not found!");

                // The change set is partial: each null field falls back to the stored value.
                // Example: if only Number is set, the other fields keep their stored values.
                // Changed groups carry only their IDs, with no name or color.
                var request = new CarInfoEditRequest(new UnknownUser())
                {
                    ID = autoId,
                    Groups = notificationAutoChanges.GroupIds?.Select(x => new CarGroup { ID = x }).ToList() ?? existCar.Groups?.ToList(),
                    CarInformation = new CarInformation
                    {
                        Country = notificationAutoChanges.Country?.Code ?? existCar.Country,
                        Number = notificationAutoChanges.Number ?? existCar.Number,
                        ModelId = notificationAutoChanges.Model?.Id ?? existCar.Model?.ID,
                        ColorId = notificationAutoChanges.Color?.Id ?? existCar.Color?.ID,
                        OwnerId = notificationAutoChanges.Owner?.Id ?? existCar.Owner?.ID,
                    }
                };
                await mRepository.EditCarAsync(request, lifeTimeToken);
            }
            catch (Exception e)
            {
                mLogger.LogWarning(e, "Failed real-time sync for Auto {AutoId}", autoId);
            }
        }

        public async Task DeleteAutoAsync(Guid autoId, CancellationToken lifeTimeToken)
        {
            try
            {
                // Deletes by ID alone, with no prior lookup.
                var request = new DeleteRequest(new UnknownUser()) { ID = autoId };
                await mRepository.DeleteCarAsync(request, lifeTimeToken);
            }
            catch (Exception e)
            {
                mLogger.LogWarning(e, "Failed real-time sync for Auto {AutoId}", autoId);
            }
        }

        public async Task InsertAutoColorAsync(AutoColorResponse notificationAutoColor, CancellationToken lifeTimeToken)
        {
            try
            {
                // Same mapping as the full color sync: ID, parsed hex value and name.
                var newCarColor = EditCarColorRequest.Create(notificationAutoColor.Id, notificationAutoColor.Value.ParseHexColor(), notificationAutoColor.Name);

                await mRepository.AddCarColorAsync(newCarColor, lifeTimeToken);
            }
            catch (Exception e)
            {
                mLogger.LogWarning(e, "Failed real-time sync for AutoColor {AutoColorId}", notificationAutoColor.Id);
            }
        }

        public async Task UpdateAutoColorAsync(Guid autoColorId, AutoColorChangeSet notificationAutoColorChanges, CancellationToken lifeTimeToken)
        {
            try
            {
                // The color is found by scanning the full color list, so each update loads every
                // stored color.
                var allCarColors = await mRepository.GetAllCarColorsAsync(lifeTimeToken);

                var existingCarColor = allCarColors.FirstOrDefault(x => x.ID == autoColorId) ??
                    throw new ArgumentException($"CarColor '{autoColorId}' not found!");

                // A null Value keeps the stored color, and a null Name keeps the stored name;
                // otherwise the new value is parsed from hex.
                var updateCarColor = EditCarColorRequest.Create(autoColorId,
                        notificationAutoColorChanges.Value != null ? notificationAutoColorChanges.Value.ParseHexColor() : existingCarColor.Color,
                        notificationAutoColorChanges.Name ?? existingCarColor.Name);

                await mRepository.EditCarColorAsync(updateCarColor, lifeTimeToken);
            }
            catch (Exception e)
            {
                mLogger.LogWarning(e, "Failed real-time sync for AutoColor {AutoColorId}", autoColorId);
            }
        }

        public async Task DeleteAutoColorAsync(Guid autoColorId, CancellationToken lifeTimeToken)
        {
            try
            {
                var request = new DeleteRequest(new UnknownUser()) { ID = autoColorId };
                await mRepository.DeleteCarColorAsync(request, lifeTimeToken);
            }
            catch (Exception e)
            {
                mLogger.LogWarning(e, "Failed real-time sync for AutoColor {AutoColorId}", autoColorId);
            }
        }

        public async Task InsertAutoModelAsync(AutoModelResponse notificationAutoModel, CancellationToken lifeTimeToken)
        {
            try
            {
                // As in the full sync, the brand is sent empty and the catalog name goes into the
                // model field.
                var request = CarModelRequest.Create(notificationAutoModel.Id, string.Empty, notificationAutoModel.Name);
                await mRepository.AddCarModelAsync(request, lifeTimeToken);
            }
            catch (Exception e)
            {
                mLogger.LogWarning(e, "Failed real-time sync for AutoModel {AutoModelId}", notificationAutoModel.Id);
            }
        }

        public async Task UpdateAutoModelAsync(Guid autoModelId, AutoModelChangeSet notificationAutoModelChanges, CancellationToken lifeTimeToken)
        {
            try
            {
                // Like the color update, this loads every stored model to find one by ID.
                var allCarModels = await mRepository.GetAllCarModelsAsync(lifeTimeToken);
                var existingCarModel = allCarModels.FirstOrDefault(x => x.ID == autoModelId) ??
                    throw new ArgumentException($"AutoModel '{autoModelId}' not found!");

                // Only the name can change; the stored Brand is always carried over, and a null
                // Name keeps the stored model text.
                var request = CarModelRequest.Create(autoModelId, existingCarModel.Brand,
                    notificationAutoModelChanges.Name ?? existingCarModel.Model);

                await mRepository.EditCarModelAsync(request, lifeTimeToken);
            }
            catch (Exception e)
            {
                mLogger.LogWarning(e, "Failed real-time sync for AutoModel {AutoColorId}", autoModelId);
            }
        }

        public async Task DeleteAutoModelAsync(Guid autoModelId, CancellationToken lifeTimeToken)
        {
            try
            {
                // Deletes the model by ID alone, with no prior lookup.
                var request = new DeleteRequest(new UnknownUser()) { ID = autoModelId };
                await mRepository.DeleteCarModelAsync(request, lifeTimeToken);
            }
            catch (Exception e)
            {
                mLogger.LogWarning(e, "Failed real-time sync for AutoColor {AutoColorId}", autoModelId);
            }
        }

        /// <summary>
        /// Page size for each catalog request in SyncCarsAsync.
        /// </summary>
        private const int PageSize = 100;

        /// <summary>
        /// The three dependencies come from the constructor and are shared by every sync method.
        /// </summary>
        private readonly IEntityCatalogClient mCatalogClient;
        private readonly ILicensePlateRepository mRepository;
        private readonly ILogger mLogger;
    }
}
