/*
 * Implements person, group and face-search services on top of an object database, leaving engine
 * specifics to subclasses through abstract recognition, clustering, identification-building and
 * matching members. Most calls check the argument and forward to Database; many return an empty
 * result, null or a completed task when Database is null. Photo-based calls first turn the photo
 * into face identification properties through IdentificationBuilder. Searches scan stored
 * identifications with a matching session. The unique-person report tags events with group
 * exclusions before clustering them.
 */
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace TelreRex.Analytics.Core
{
    public abstract class BaseFaceRecognitionService :
        IFaceRecognitionService, IPersonManagementService,
        IPersonGroupManagementService, IFaceIdentificationBuilder
    {
        protected ILogger Logger { get; }

        /// <summary>
        /// Settable by subclasses; when it is null, the guarded methods below return empty results
        /// instead of querying.
        /// </summary>
        protected IObjectDatabase Database { get; set; }

        protected BaseFaceRecognitionService(IObjectDatabase database, ILogger<IFaceRecognitionService> logger)
        {
            Logger = logger;
            Database = database;
        }

        public abstract FaceRecognitionResult Recognize(FaceIdentificationProperties identification);

        /// <summary>
        /// FindSimilarTraces returns an empty list at once when this is false for the face to
        /// match.
        /// </summary>
        protected abstract bool CanWorkWith(FaceIdentificationProperties face);

        /// <summary>
        /// Must return one cluster number per input trace, in the same order, because
        /// ReportUniquePersonAsync assigns clusterMap[i] to the i-th trace.
        /// </summary>
        protected abstract IReadOnlyList<int> ClusterizeUnique(IReadOnlyList<TraceInfo> traces, double similarity, CancellationToken cancellationToken);

        protected abstract FaceIdentificationProperties BuildFaceIdentification(Image<Bgr24> photo, out Rectangle faceLocation);
        
        protected abstract IMatchingSession CreateMatchingSession(FaceIdentificationProperties faceToMatch);

        Task<Guid> IPersonManagementService.AddPersonAsync(PersonAddRequest request, CancellationToken cancellationToken)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            // The photo is processed synchronously, before the returned database task is created.
            var idRequest = BuildIdentifiedRequest(request);

            return Database.AddPersonAsync(idRequest, cancellationToken);
        }

        private IdentifiedPersonAddRequest BuildIdentifiedRequest(PersonAddRequest request)
        {
            var builder = new IdentificationBuilder(request.Photo);

            builder.BuildIdentification(this);

            // The stored request keeps the original photo alongside the builder's identification
            // and display photo.
            return new IdentifiedPersonAddRequest(request)
            {
                Identification = builder.Identification,
                OriginalPhoto = request.Photo,
                DisplayPhoto = builder.DisplayPhoto
            };
        }

        /// <summary>
        /// Callers treat a null identification as no match.
        /// </summary>
        private FaceIdentificationProperties GetIdentification(Photo photo)
        {
            IdentificationBuilder builder = new IdentificationBuilder(photo);

            builder.BuildIdentification(this);
            return builder.Identification;
        }

        Task<IReadOnlyList<ObjectAppearance>> IFaceRecognitionService.GetTracesAsync(GetFaceTracesRequest request, CancellationToken cancellationToken)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            if (Database == null)
            {
                return Task.FromResult((IReadOnlyList<ObjectAppearance>)Array.Empty<ObjectAppearance>());
            }

            return Database.GetFaceTracesAsync(request, cancellationToken);
        }

        Task<IReadOnlyList<Guid>> IFaceRecognitionService.FindTracesAsync(FindFacesRequest request, CancellationToken cancellationToken)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            if (Database == null)
            {
                return Task.FromResult((IReadOnlyList<Guid>)Array.Empty<Guid>());
            }

            return Database.FindFaceTracesAsync(request, cancellationToken);
        }

        Task<IReadOnlyList<HistoryAppearance>> IFaceRecognitionService.GetHistoryAsync(HistoryRequest request, CancellationToken cancellationToken)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            if (Database == null)
            {
                return Task.FromResult((IReadOnlyList<HistoryAppearance>)Array.Empty<HistoryAppearance>());
            }

            return Database.GetHistoryAsync(request, cancellationToken);
        }

        Task<FaceClassProperties> IPersonManagementService.GetPersonAsync(Guid personID, CancellationToken cancellationToken)
        {
            if (Database == null)
            {
                return Task.FromResult<FaceClassProperties>(null);
            }

            return Database.GetPersonAsync(personID, cancellationToken);
        }

        public Task<IReadOnlyList<FaceClassProperties>> GetPersonsAsync(GetPersonsRequest request, CancellationToken cancellationToken)
        {
            if (Database == null)
            {
                return Task.FromResult((IReadOnlyList<FaceClassProperties>)Array.Empty<FaceClassProperties>());
            }

            return Database.GetPersonsAsync(request, cancellationToken);
        }

        Task IPersonManagementService.DeletePersonAsync(ModifyObjectRequest request, CancellationToken cancellationToken)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            return Database.DeletePersonAsync(request, cancellationToken);
        }

        Task IPersonManagementService.RestorePersonAsync(ModifyObjectRequest request, CancellationToken cancellationToken)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            return Database.RestorePersonAsync(request, cancellationToken);
        }

        async Task<IReadOnlyList<Guid>> IFaceRecognitionService.FindSimilarPersonsAsync(SearchByTraceRequest request, CancellationToken cancellationToken)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            if (Database == null)
            {
                return Array.Empty<Guid>();
            }

            // The trace's highest-confidence stored face identification is used as the probe; if
            // there is none, the result is empty.
            FaceIdentificationProperties faceToMatch = await GetBestIdentificationAsync(request.TrajectoryID, cancellationToken).ConfigureAwait(false);

            if (faceToMatch == null)
            {
                return Array.Empty<Guid>();
            }

            // Errors during matching are logged and turned into an empty list, including a
            // cancellation raised inside the scan.
            try
            {
                return FindSimilarTraces(request, faceToMatch, cancellationToken);
            }
            catch (Exception e)
            {
                Logger.LogError(e, "FindSimilarPersonsAsync() failed!");
                return Array.Empty<Guid>();
            }
        }

        async Task<IReadOnlyList<Guid>> IFaceRecognitionService.FindSimilarPersonsAsync(SearchByPhotoRequest request, CancellationToken cancellationToken)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            if (Database == null)
            {
                return Array.Empty<Guid>();
            }

            // Awaiting an already completed task continues synchronously, so the identification
            // below still runs on the caller's thread.
            await Task.CompletedTask.ConfigureAwait(false);
            FaceIdentificationProperties faceToMatch = GetIdentification(request.Photo);

            if (faceToMatch == null)
            {
                return Array.Empty<Guid>();
            }
            
            try
            {
                return FindSimilarTraces(request, faceToMatch, cancellationToken);
            }
            catch (Exception e)
            {
                Logger.LogError(e, "FindSimilarPersonsAsync() failed!");
                return Array.Empty<Guid>();
            }
        }

        async Task<IdentifiedFace> IFaceRecognitionService.IdentPersonAsync(SearchByPhotoRequest request, CancellationToken cancellationToken)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            if (Database == null)
            {
                return null;
            }

            // The photo is identified synchronously, before the first real await.
            FaceIdentificationProperties faceToMatch = GetIdentification(request.Photo);
            
            if (faceToMatch == null)
            {
                return null;
            }

            try
            {
                // Matches below 50 percent count as no identification: a Match of 49 returns null,
                // while 50 goes on to load the person.
                var threshold = (Percentage)50;
                var similarFace = Recognize(faceToMatch);

                if (similarFace == null)
                {
                    return null;
                }

                if (similarFace.Match < threshold)
                {
                    return null;
                }

                // The person is looked up by the matched class's ID.
                FaceClassProperties p = await Database.GetPersonAsync(similarFace.ClassProperties.ID, cancellationToken)
                    .ConfigureAwait(false);

                return new IdentifiedFace
                {
                    Person = p,
                    Similarity = similarFace.Match,
                    IdentTime = DateTime.Now
                };
            }
            catch (Exception e)
            {
                Logger.LogError(e, "IdentPersonAsync() failed!");
                return null;
            }
        }

        private IReadOnlyList<Guid> FindSimilarTraces(ObjectSearchRequest request, FaceIdentificationProperties faceToMatch, CancellationToken cancellationToken)
        {
            if (!CanWorkWith(faceToMatch))
            {
                return Array.Empty<Guid>();
            }

            // Both the identification set and the session are disposed when the scan ends or
            // throws.
            using (var identifications = Database.GetIdentifications(request.StartTime, request.EndTime))
            using (var session = CreateMatchingSession(faceToMatch))
            {
                // A set, so an object with several matching identifications is listed once.
                var traces = new HashSet<Guid>();

                foreach (IdentifiedObject dbFace in identifications.Items)
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    // Only face identifications from the same engine as the probe are compared;
                    // other kinds and other engines are skipped.
                    if (!(dbFace.Identification is FaceIdentificationProperties dbIdentification) ||
                        dbIdentification.Engine != faceToMatch.Engine)
                    {
                        continue;
                    }

                    var similarity = session.MatchFace(dbIdentification);

                    // A score equal to the requested confidence is kept; only strictly lower
                    // scores are dropped.
                    if (similarity < request.Confidence)
                    {
                        continue;
                    }

                    traces.Add(dbFace.PersistentID);
                }

                // The order follows the set and isn't guaranteed to match the scan order.
                return traces.ToArray();
            }
        }

        private async Task<FaceIdentificationProperties> GetBestIdentificationAsync(Guid traceID, CancellationToken cancellationToken)
        {
            IReadOnlyList<MatchProperties> faceProperties = await Database.GetMatchPropertiesAsync(traceID, cancellationToken)
                .ConfigureAwait(false);

            // An empty list gives null; entries that aren't face identifications are passed over,
            // so the result is also null when none are present.
            if (faceProperties.Count < 1)
            {
                return null;
            }

            // For example, confidences 0.9 (non-face), 0.7 (face) and 0.5 (face) select the 0.7
            // entry.
            return faceProperties.OrderByDescending(x => x.Confidence).Select(x => x.Identification).OfType<FaceIdentificationProperties>().FirstOrDefault();
        }

        Task<IReadOnlyList<PersonGroup>> IPersonGroupManagementService.GetAllGroupsAsync(CancellationToken cancellationToken)
        {
            if (Database == null)
            {
                return Task.FromResult((IReadOnlyList<PersonGroup>)Array.Empty<PersonGroup>());
            }

            return Database.GetAllGroupsAsync(cancellationToken);
        }

        Task<IReadOnlyList<FaceClassProperties>> IPersonManagementService.GetAllPersonsAsync(GetAllPersonsRequest request, CancellationToken cancellationToken)
        {
            if (Database == null)
            {
                return Task.FromResult((IReadOnlyList<FaceClassProperties>)Array.Empty<FaceClassProperties>());
            }

            return Database.GetAllPersonsAsync(request, cancellationToken);
        }

        Task IPersonManagementService.EditPersonAsync(EditPersonRequest request, CancellationToken cancellationToken)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            return Database.EditPersonAsync(request, cancellationToken);
        }

        Task IFaceRecognitionService.EditRecognitionAsync(ModifyAppearanceRequest request, CancellationToken cancellationToken)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            if (Database == null)
            {
                // A completed Task<bool> is returned as a plain Task when no database is set.
                return Task.FromResult(false);
            }

            return Database.EditRecognitionAsync(request, cancellationToken);
        }

        Task IFaceRecognitionService.EditFaceAttributesAsync(ModifyAttributesRequest request, CancellationToken cancellationToken)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            if (Database == null)
            {
                return Task.FromResult(false);
            }

            return Database.EditFaceAttributesAsync(request, cancellationToken);
        }

        Task IPersonGroupManagementService.UpdateGroupListAsync(UpdateGroupsRequest request, CancellationToken cancellationToken)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            if (Database == null)
            {
                return Task.FromResult(false);
            }

            return Database.UpdateGroupListAsync(request, cancellationToken);
        }

        Task<IReadOnlyList<ObjectAppearance>> IFaceRecognitionService.GetRecentFaceEventsAsync(RecentEventsRequest request, CancellationToken cancellationToken)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            if (Database == null)
            {
                return Task.FromResult((IReadOnlyList<ObjectAppearance>)Array.Empty<ObjectAppearance>());
            }

            return Database.GetRecentFaceEventsAsync(request, cancellationToken);
        }

        Task IFaceRecognitionService.DeleteTraceAsync(Guid traceID, CancellationToken cancellationToken)
        {
            return Database.DeleteTraceAsync(traceID, cancellationToken);
        }

        async public Task<IReadOnlyList<TraceInfo>> ReportUniquePersonAsync(UniquePersonRequest request, CancellationToken cancellationToken)
        {
            // A zero or negative interval is rejected before any database call.
            if (request.Interval <= TimeSpan.Zero)
            {
               throw new ArgumentOutOfRangeException(nameof(request));
            }

            var allEvents = await Database.GetEventInfosAsync(request, cancellationToken).ConfigureAwait(false);

            if (allEvents == null || allEvents.Count < 1)
            {
                return Array.Empty<TraceInfo>();
            }

            // Person records are loaded once so that each event's groups can be looked up by
            // person ID.
            var allPersons = await Database.GetAllPersonsAsync(new GetAllPersonsRequest(request.User), cancellationToken).ConfigureAwait(false);

            var exclusionList = new HashSet<Guid>(request.ExcludeGroups);

            for (int i = 0; i < allEvents.Count; i++)
            {
                TraceInfo trace = allEvents[i];

                // An event with a person takes that person's group IDs, or null if the person
                // isn't listed or has no groups; the next check turns null into an empty array.
                if (trace.PersonID != null)
                {
                    trace.Groups = allPersons.FirstOrDefault(p => p.ID == trace.PersonID.Value)?.Groups?.Select(g => g.ID).ToArray();
                }

                if (trace.Groups == null)
                {
                    trace.Groups = Array.Empty<Guid>();
                }

                bool inExclusion = exclusionList.Overlaps(trace.Groups);
                trace.IsInExclusionList = inExclusion;
                // Excluded events get Int32.MinValue. Others get a distinct negative placeholder
                // (index 0 becomes -1, index 4 becomes -5), so unclustered events never share a
                // cluster with each other.
                trace.Cluster = inExclusion ? Int32.MinValue : -(i+1);
            }

            // Excluded events skip clustering and the uniqueness pass, so their IsUnique isn't set
            // here.
            var eventsWithoutExclusions = allEvents.Where(x => !x.IsInExclusionList).ToList();
            // Only events with an identification are clustered; the rest keep their own
            // placeholder cluster number.
            var tracesWithPeople = eventsWithoutExclusions.Where(x => x.Identification != null).ToList();

            IReadOnlyList<int> clusterMap = ClusterizeUnique(tracesWithPeople, request.Similarity, cancellationToken);

            for (int i = 0; i < tracesWithPeople.Count; i++)
            {
                var trace = tracesWithPeople[i];
                trace.Cluster = clusterMap[i];
            }

            // The first event seen in each cluster, in database order, is marked unique and later
            // ones are not; for example, clusters 3, 3, -7 give true, false, true.
            var uniqueClasters = new HashSet<int>();

            foreach (TraceInfo trace in eventsWithoutExclusions)
            {
                trace.IsUnique = uniqueClasters.Add(trace.Cluster);
            }

            // All events are returned, excluded ones included, with their fields set in place.
            SerializeToFile(allEvents);
            return allEvents;
        }

        /// <summary>
        /// Marked Conditional("DEBUG"), so calls are kept only in builds that define DEBUG.
        /// </summary>
        [Conditional("DEBUG")]
        private static void SerializeToFile(IReadOnlyList<TraceInfo> traces)
        {
        }

        /// <summary>
        /// An explicit interface implementation that forwards to the protected abstract method, so
        /// it is reachable only through IFaceIdentificationBuilder.
        /// </summary>
        FaceIdentificationProperties IFaceIdentificationBuilder.BuildFaceIdentification(Image<Bgr24> photo, out Rectangle faceLocation)
        {
            return BuildFaceIdentification(photo, out faceLocation);
        }
    }
}
