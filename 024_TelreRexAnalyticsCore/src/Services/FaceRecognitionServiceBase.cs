/*
 * Provides the engine-independent part of face search, identification and reporting, plus a small
 * probe of host hardware and OS. FaceRecognitionServiceBase keeps the database, license manager
 * and logger given to its constructor, and leaves matching, clustering, template building and
 * migration to subclasses through abstract members. Searches first turn a photo or a stored trace
 * into face identification properties. They then hand those, with the database's identification
 * set for the request window, to the subclass matcher; most failures are logged and returned as
 * empty or null results. The unique-person report tags traces with groups and exclusion, lets the
 * subclass cluster the identified ones, then marks the first trace of each cluster as unique.
 */
using Microsoft.Extensions.Logging;
using TelreRex.Analytics.Core.Configuration;
using SixLabors.ImageSharp;
using System.Drawing;

namespace TelreRex.Analytics.Core.Services
{
    /// <summary>
    /// Subclasses supply recognition, similarity search over a stored identification set,
    /// clustering and migration; this base supplies argument checks, error handling, the report
    /// license check and database access.
    /// </summary>
    public abstract class FaceRecognitionServiceBase : IFaceRecognitionService, IFaceRecognitionMigration, IFaceIdentificationBuilder
    {
        private IObjectDatabase _database;
        private Protection.ILicenseManager _licenseManager;
        private ILogger<IFaceRecognitionService> _logger;

        protected abstract Task<FaceRecognitionResult> RecognizeAsync(FaceIdentificationProperties identification);
        public abstract FaceRecognitionLicenseInfo LicenseInfo { get; }
        public abstract Task<int> GetPersonIndexSizeAsync(CancellationToken cancellationToken);
        protected abstract Task<IReadOnlyList<Guid>> FindSimilarTracesAsync(Types.StorageResult<IdentifiedObject> identifications, FaceIdentificationProperties identification, float requestPercent, CancellationToken cancellationToken);
        protected abstract bool IsSupported(FaceIdentificationProperties face);
        protected abstract string GetCurrentMethodName();
        public abstract Task<FaceMigrationProgressResult> MigrateFaceTemplatesAsync(IProgress<FaceMigrationProgressResult> progress, CancellationToken cancellationToken);
        public abstract bool UniquePersonReportCheck();
        public abstract FaceIdentificationProperties BuildFaceIdentification(SixLabors.ImageSharp.Image<SixLabors.ImageSharp.PixelFormats.Bgr24> photo, out SixLabors.ImageSharp.Rectangle faceLocation, System.Nullable<System.Drawing.RectangleF> region = default);


        /// <summary>
        /// The database must not be null, because its GuidGenerator is read here and exposed
        /// unchanged through the GuidGenerator property.
        /// </summary>
        protected FaceRecognitionServiceBase(IObjectDatabase database, Protection.ILicenseManager licenseManager, ILogger<IFaceRecognitionService> logger)
        {
            _database = database;
            _licenseManager = licenseManager;
            _logger = logger;

            GuidGenerator = _database.GuidGenerator;
        }

        public IGuidGenerator GuidGenerator { get; }

        /// <summary>
        /// Runs IdentificationBuilder over the request photo, with this service as the builder, and
        /// copies its identification and display photo into an add request; the unmodified photo is
        /// kept as OriginalPhoto.
        /// </summary>
        public IdentifiedPersonAddRequest BuildIdentifiedRequest(PersonAddRequest request)
        {
            var builder = new IdentificationBuilder(request.Photo);
            builder.BuildIdentification(this);

            return new IdentifiedPersonAddRequest(request)
            {
                Identification = builder.Identification,
                OriginalPhoto = request.Photo,
                DisplayPhoto = builder.DisplayPhoto,
            };
        }

        public IdentifiedPersonEditRequest BuildIdentifiedRequest(EditPersonRequest request)
        {
            // Editing needs a photo: a null Photo throws ArgumentNullException before any
            // identification is built.
            var builder = new IdentificationBuilder(request.Photo ?? throw new ArgumentNullException());
            builder.BuildIdentification(this);

            return new IdentifiedPersonEditRequest(request)
            {
                Identification = builder.Identification,
                OriginalPhoto = request.Photo,
                DisplayPhoto = builder.DisplayPhoto,
            };
        }

        /// <summary>
        /// Shared by the photo search and identification; callers check the result for null and
        /// then answer with an empty list or null.
        /// </summary>
        private FaceIdentificationProperties GetIdentification(Photo photo)
        {
            var builder = new IdentificationBuilder(photo);
            builder.BuildIdentification(this);

            return builder.Identification;
        }

        public async Task<IReadOnlyList<Guid>> FindSimilarPersonsAsync(SearchByTraceRequest request, CancellationToken cancellationToken)
        {
            if (request == null)
                throw new ArgumentNullException(nameof(request));

            // Uses the stored frame of the trace with the highest confidence; a trace with no face
            // frame yields an empty list without searching.
            var faceToMatch = await GetBestIdentificationAsync(request.TrajectoryID, cancellationToken).ConfigureAwait(false);
            if (faceToMatch == null) return Array.Empty<Guid>();

            try
            {
                return await FindSimilarTracesAsync(request, faceToMatch, cancellationToken); ;
            }
            catch (Exceptions.NotEnoughIndexLicensesException)
            {
                // License shortfalls propagate to the caller so they are not read as an empty
                // search; all other failures are logged and yield an empty list.
                throw;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, nameof(FindSimilarPersonsAsync) + "() failed!");
                return Array.Empty<Guid>();
            }
        }

        public async Task<IReadOnlyList<Guid>> FindSimilarPersonsAsync(SearchByPhotoRequest request, CancellationToken cancellationToken)
        {
            if (request == null)
                throw new ArgumentNullException(nameof(request));

            // Awaiting an already completed task does not yield, so the photo identification below
            // runs synchronously on the caller's context.
            await Task.CompletedTask.ConfigureAwait(false);

            var faceToMatch = GetIdentification(request.Photo);
            if (faceToMatch == null) return Array.Empty<Guid>();

            try
            {
                return await FindSimilarTracesAsync(request, faceToMatch, cancellationToken); ;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, nameof(FindSimilarPersonsAsync) + "() failed!");
                return Array.Empty<Guid>();
            }
        }

        public async Task<IdentifiedFace> IdentPersonAsync(SearchByPhotoRequest request, CancellationToken cancellationToken)
        {
            if (request == null)
                throw new ArgumentNullException(nameof(request));

            var faceToMatch = GetIdentification(request.Photo);
            if (faceToMatch == null) return null;

            try
            {
                // Matches below 50 percent are rejected; for example, a best match of 49 returns
                // null, while 50 or more loads the person by the ID in the match's class
                // properties.
                Types.Percentage minSimilarity = (Types.Percentage)50;
                // RecognizeAsync takes no cancellation token, so cancellation only affects the
                // later database read.
                var similarFace = await RecognizeAsync(faceToMatch);
                if (similarFace == null) return null;

                if (similarFace.Match < minSimilarity) return null;

                var person = await _database.GetPersonAsync(new GetPersonDataRequest(similarFace.ClassProperties.ID, true), cancellationToken).ConfigureAwait(false);

                var identifiedFace = new IdentifiedFace
                {
                    Person = person,
                    Similarity = similarFace.Match,
                    IdentTime = DateTime.Now,
                };

                return identifiedFace;
            }
            catch (Exception ex)
            {
                // Any failure, including one in the person lookup, is logged and reported as no
                // identification.
                _logger.LogError(ex, nameof(IdentPersonAsync) + "() failed!");
                return null;
            }
        }

        private async Task<IReadOnlyList<Guid>> FindSimilarTracesAsync(ObjectSearchRequest request, FaceIdentificationProperties faceToMatch, CancellationToken cancellationToken)
        {
            // Faces from an engine the subclass does not support produce an empty list before the
            // database is queried.
            if (!IsSupported(faceToMatch)) return Array.Empty<Guid>();

            // The identification set is disposed when this method returns, which happens only
            // after the search task completes, because the task is awaited here.
            using var identifications = _database.GetIdentifications(request.StartTime, request.EndTime, request.Channels, faceToMatch.Engine);
            // The set is limited to the request's time window, channels and the face's engine, and
            // the request confidence is passed on as requestPercent.
            return await FindSimilarTracesAsync(identifications, faceToMatch, request.Confidence.Value, cancellationToken).ConfigureAwait(false);
        }

        private async Task<FaceIdentificationProperties> GetBestIdentificationAsync(Guid traceID, CancellationToken cancellationToken)
        {
            // Frames are read for this trace and the current method name, so templates from other
            // recognition methods are not considered.
            var frames = await _database.GetMatchPropertiesAsync(traceID, GetCurrentMethodName(), cancellationToken).ConfigureAwait(false);
            if (frames.Count < 1) return null;

            // Highest confidence comes first; frames whose identification is not face properties
            // are skipped, so the best face frame wins even if a non-face frame scored higher, and
            // null results if none is found.
            return frames
                .OrderByDescending(x => x.Confidence)
                .Select(x => x.Identification)
                .OfType<FaceIdentificationProperties>()
                .FirstOrDefault();
        }

        public async Task AddMigrationReport(string migrationId, string migrationDetail, FaceMigrationProgressResult report, MigrationStatus status, CancellationToken cancellationToken)
        {
            // Failed persons and failed face objects are merged into one list of typed failure
            // records, persons first, while the counts come from the report's own methods.
            var failedObjects = new List<ServiceMigrationFailedObjects>();
            failedObjects.AddRange(report.FailedPersons.Select(x => new PersonMigrationServiceMigrationFailed() { PersonObjectId = x }));
            failedObjects.AddRange(report.FailedFaceObjects.Select(x => new FaceObjectMigrationServiceMigrationFailed() { FaceObjectId = x }));

            // UpdatedDateTime is local time, not UTC.
            var reportRequest = new ServiceMigrationReport()
            {
                MigrationId = migrationId,
                MigrationDetail = migrationDetail,
                Status = status,
                UpdatedDateTime = DateTime.Now,
                TotalObjectsCount = report.GetTotalObjectsCount(),
                FailedObjectsCount = report.GetFailedObjectsCount(),
                SuccessfulObjects = report.GetSuccessfulObjectsCount(),
                FailedObjects = failedObjects
            };
            await _database.AddFaceMigrationsReport(reportRequest, cancellationToken);
        }

        public async Task<IReadOnlyList<TraceInfo>> ReportUniquePersonAsync(UniquePersonRequest request, CancellationToken cancellationToken)
        {
            // A zero or negative interval is rejected before any license check or database work.
            if (request.Interval <= TimeSpan.Zero) throw new ArgumentOutOfRangeException(nameof(request));

            // Duplicate channels are counted once, so listing a channel twice does not need an
            // extra report license.
            var requestChannelCount = request.Channels.Distinct().Count();
            ThrowCheckLicense(requestCount: requestChannelCount);

            // Get traces
            var traces = await _database.GetEventInfosAsync(request, GetCurrentMethodName(), cancellationToken).ConfigureAwait(false);
            // A null or empty result from the database returns an empty array rather than null.
            if (traces == null || traces.Count < 1) return Array.Empty<TraceInfo>();

            // Map person groups
            var persons = await _database.GetAllPersonsAsync(new GetAllPersonsRequest(request.User), cancellationToken).ConfigureAwait(false);

            // Exclusion groups
            var exceptGroups = new HashSet<Guid>(request.ExcludeGroups);
            // Each trace gets its person's group IDs, an exclusion flag and a provisional cluster:
            // excluded traces share int.MinValue, and the rest get a distinct negative value from
            // their index. For example, index 0 gives -1 and index 4 gives -5, so unidentified
            // traces stay apart from each other.
            for (int i = 0; i < traces.Count; i++)
            {
                var trace = traces[i];

                // Without a PersonID the trace keeps the Groups it already had; a person missing
                // from the list, or one without groups, leaves Groups null, which the next step
                // turns into an empty array so Overlaps never receives null.
                if (trace.PersonID.HasValue)
                    trace.Groups = persons.FirstOrDefault(p => p.ID == trace.PersonID.Value)?.Groups?.Select(g => g.ID).ToArray();

                if (trace.Groups == null)
                    trace.Groups = Array.Empty<Guid>();

                bool isInExclusion = exceptGroups.Overlaps(trace.Groups);
                trace.IsInExclusionList = isInExclusion;
                trace.Cluster = isInExclusion ? int.MinValue : (i + 1) * -1;
            }

            var traceWithoutExcludedGroups = traces.Where(x => !x.IsInExclusionList).ToList();

            // Only non-excluded traces with an identification are clustered; the subclass must
            // return one cluster number per trace in the same order, because results are assigned
            // by index.
            var traceWithIdentify = traceWithoutExcludedGroups.Where(x => x.Identification != null).ToList();
            var clusters = await ClusterizeUniqueAsync(traceWithIdentify, request.Similarity, cancellationToken).ConfigureAwait(false);
            for (int i = 0; i < traceWithIdentify.Count; i++)
                traceWithIdentify[i].Cluster = clusters[i];

            var uniqueClusters = new HashSet<int>();
            // In list order, the first trace of each cluster is unique and later traces with the
            // same cluster are not; excluded traces are not visited, so their IsUnique is left
            // unchanged.
            foreach (var p in traceWithoutExcludedGroups)
                p.IsUnique = uniqueClusters.Add(p.Cluster);

            // Returns every trace, excluded ones included, as the same objects that were updated
            // above.
            return traces;
        }

        protected abstract Task<IReadOnlyList<int>> ClusterizeUniqueAsync(IReadOnlyList<TraceInfo> traces, double similarity, CancellationToken cancellationToken);

        private void ThrowCheckLicense(int requestCount)
        {
            // A missing report entry leaves licensesCount at 0, which disables the check; only a
            // positive count smaller than the distinct channel count throws. For example, 3
            // licenses with 4 channels throws, while 4 licenses with 4 channels passes.
            var existSourceLicense = _licenseManager.License.AvailableReports;
            existSourceLicense.TryGetValue(new Protection.AnalyticsReportOption("3DiVi", typeof(UniqueReportOption)), out int licensesCount);

            if (requestCount > licensesCount && licensesCount > 0)
                throw new Exceptions.MissingReportLicenseException();
        }
        /// <summary>
        /// Reads every person as UnknownUser and with CancellationToken.None, so the call cannot be
        /// cancelled.
        /// </summary>
        protected Task<IReadOnlyList<FaceClassProperties>> GetAllPersonsFromDatabase() => _database.GetAllPersonsAsync(new GetAllPersonsRequest(new UnknownUser()), CancellationToken.None);
        protected Task<IReadOnlyList<IdentifiedObject>> GetAllRecognitionObjectsFromDatabase(string methodName) => _database.GetAllRecognitionObjectsAsync(methodName, CancellationToken.None);
        protected Task<int> GetPersonIndexSizeAsync(string methodName, CancellationToken cancellationToken) => _database.GetPersonIndexSizeAsync(methodName, cancellationToken);
    }

    /// <summary>
    /// Answers host capability questions; the two static flags are computed once when the type is
    /// initialized, so later changes to the environment are not seen.
    /// </summary>
    public class HardwareCapabilityService : IHardwareCapabilityService
    {
        /// <summary>
        /// IS_ARM must equal "True" exactly, since == is a case-sensitive ordinal comparison;
        /// otherwise the OS architecture decides.
        /// </summary>
        public static readonly bool IsArmArchitecture = Environment.GetEnvironmentVariable("IS_ARM") == bool.TrueString
                    || System.Runtime.InteropServices.RuntimeInformation.OSArchitecture == System.Runtime.InteropServices.Architecture.Arm
                    || System.Runtime.InteropServices.RuntimeInformation.OSArchitecture == System.Runtime.InteropServices.Architecture.Arm64;

        public bool IsArm => IsArmArchitecture;

        /// <summary>
        /// bool.TryParse ignores case, so "true" or "TRUE" enables the flag; an unset or unparsable
        /// value gives false.
        /// </summary>
        public static readonly bool IsRunningInContainer = bool.TryParse(Environment.GetEnvironmentVariable("TelreRex__Containered"), out var containered)
                                                           && containered;
        public bool IsContainered => IsRunningInContainer;

        /// <summary>
        /// This is always false on non-x86 hardware such as ARM.
        /// </summary>
        public bool Avx2IsSupported => System.Runtime.Intrinsics.X86.Avx2.IsSupported;

        /// <summary>
        /// On ARM, Rockchip is the only supported decoder source; elsewhere it is the one source
        /// excluded.
        /// </summary>
        public bool IsDecoderSupported(ProcessorSource source)
            => IsArmArchitecture
            ? source == ProcessorSource.Rockchip
            : source != ProcessorSource.Rockchip;

        public Types.OsPlatforms GetOperatingSystem()
        {
            // IS_LINUX set to exactly "True" forces Linux before any runtime check; the remaining
            // checks run in a fixed order, and None is returned if no listed platform matches.
            if (Environment.GetEnvironmentVariable("IS_LINUX") == bool.TrueString) return Types.OsPlatforms.Linux;
            if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Windows)) return Types.OsPlatforms.Windows;
            if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Linux)) return Types.OsPlatforms.Linux;
            if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.OSX)) return Types.OsPlatforms.Macos;
            if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.FreeBSD)) return Types.OsPlatforms.FreeBsd;

            return Types.OsPlatforms.None;
        }
    }
}
