/*
 * Defines the data contracts that the analytics services pass around. Most request types derive
 * from AuthorizedRequest, whose constructor requires a non-null AuthorizedUser. Detected objects
 * form a hierarchy: AnalyticsObject, then RecognizedObject, then generic subclasses that add typed
 * recognition, class and identification data. Photo keeps encoded bytes and decodes them into
 * pixels only on first use. RasterImage maps BGR24, YUV420, NV12 and NV21 plane geometry onto one
 * unmanaged buffer, gives a pointer to each plane, and copies YUV420 pictures out as NV21 or
 * grayscale.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using Newtonsoft.Json;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Advanced;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing;
using Point = System.Drawing.Point;
using PointF = System.Drawing.PointF;
using RectangleF = System.Drawing.RectangleF;
using Color = System.Drawing.Color;
using Size = OpenCvSharp.Size;

namespace TelreRex.Analytics.Core
{
    /// <summary>
    /// Opens a parking record for a plate given as separate Number and Country. ParkingID and
    /// TraceID are nullable, so a caller may leave them unset, while EnterTime is always present.
    /// </summary>
    public class OpenParkingRequest : AuthorizedRequest
    {
        public Guid? ParkingID { get; set; }
        public string Number { get; set; }
        public string Country { get; set; }
        public DateTime EnterTime { get; set; }
        public Guid? TraceID { get; set; }

        public OpenParkingRequest(AuthorizedUser user) : base(user)
        {
        }
    }
    
    /// <summary>
    /// Unlike the open request, the record is named by a non-nullable ID, so a caller must always
    /// supply one.
    /// </summary>
    public class CloseParkingRequest : AuthorizedRequest
    {
        public Guid ID { get; set; }

        public DateTime ExitTime { get; set; }
        public Guid? TraceID { get; set; }

        public CloseParkingRequest(AuthorizedUser user) : base(user)
        {
        }
    }
    
    public class CloseAllParkingRequest : AuthorizedRequest
    {
        public DateTime ExitTime { get; set; }
        /// <summary>
        /// The element type is nullable Guid, so the list can hold null entries.
        /// GetActiveParkingRequest instead uses a list of non-nullable Guid.
        /// </summary>
        public List<Guid?> Groups { get; set; }

        public CloseAllParkingRequest(AuthorizedUser user) : base(user)
        {
        }
    }
    
    /// <summary>
    /// Pairs a moment with a trace id. UpdateParkingRequest uses it for both the Enter side and the
    /// Exit side.
    /// </summary>
    public class EntranceProps
    {
        public DateTime Timestamp { get; set; }
        public Guid TraceId { get; set; }
    }

    public class GetActiveParkingRequest : AuthorizedRequest
    {
        public List<Guid> Groups { get; set; }

        public GetActiveParkingRequest(AuthorizedUser user) : base(user)
        {
        }
    }
    
    /// <summary>
    /// This is not an AuthorizedRequest and has no user. ChannelID has an internal setter, so only
    /// code in this assembly can assign it, while Events can be set by anyone.
    /// </summary>
    public class ProcessParkingRequest
    {
        public int ChannelID { get; internal set; }

        public IReadOnlyList<LicensePlateEvent> Events { get; set; }
    }
    
    /// <summary>
    /// Holds entry and exit flags next to the nullable EnterID and ExitID. Nothing in this class
    /// keeps the flags and ids consistent with each other.
    /// </summary>
    public class ParkingData
    {
        public Guid ID { get; set; }
        public int EntranceID { get; set; }
        public bool IsEnter { get; set; }
        public bool IsExit { get; set; }
        public int? EnterID { get; set; }
        public int? ExitID { get; set; }
        public Guid? ParkingID { get; set; }
        public bool IsValid { get; set; }
    }

    public class ParkingModificationInfo
    {
        public ParkingData ParkingData { get; }
        public ParkingSettings ParkingSettings { get; }

        /// <summary>
        /// Both values are stored exactly as given, null included, and cannot be replaced
        /// afterwards.
        /// </summary>
        public ParkingModificationInfo(ParkingData parkingData, ParkingSettings parkingSettings)
        {
            ParkingData = parkingData;
            ParkingSettings = parkingSettings;
        }
    }

    public class EntranceRequest : AuthorizedRequest
    {
        public int ID {get; set;}

        public EntranceRequest(AuthorizedUser user) : base(user)
        {
        }
    }

    /// <summary>
    /// Search criteria for a plate event within a time window. It is not an AuthorizedRequest.
    /// OrderByDescending is nullable, so "not specified" differs from false.
    /// </summary>
    public class FindNearEventRequest
    {
        public string Number { get; set; }
        public string Country { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime FinishTime { get; set; }
        public List<string> Channels { get; set; }
        public bool IsEnter { get; set; }
        public bool IsExit { get; set; }
        public bool? OrderByDescending { get; set; }
    }
    
    public class UpdateParkingRequest
    {
        public Guid ID { get; set; }
        public EntranceProps Enter { get; set; }
        public EntranceProps Exit { get; set; }
    }

    public static class LicensePlaceEx
    {
        /// <summary>
        /// Joins number and country with no separator; for example, Number "AB123" and Country "XY"
        /// give "AB123XY". A null part adds nothing, because C# string concatenation treats null as
        /// empty. A null carInfo throws NullReferenceException.
        /// </summary>
        public static string ComposeNumber(this CarInformation carInfo)
        {
            return carInfo.Number + carInfo.Country;
        }
    }
    
    public class MatchProperties
    {
        public IdentificationProperties Identification { get; }
        public int Confidence { get; }

        /// <summary>
        /// Identification must not be null. Confidence is stored with no range check.
        /// </summary>
        public MatchProperties(IdentificationProperties identification, int confidence)
        {
            Identification = identification ?? throw new ArgumentNullException(nameof(identification));
            Confidence = confidence;
        }
    }

    public class IdentifiedObject
    {
        public Guid PersistentID { get; }
        public IdentificationProperties Identification { get; }

        /// <summary>
        /// Like MatchProperties, this rejects a null identification with ArgumentNullException. The
        /// id is stored as given.
        /// </summary>
        public IdentifiedObject(Guid id, IdentificationProperties identification)
        {
            PersistentID = id;
            Identification = identification ?? throw new ArgumentNullException(nameof(identification));
        }
    }

    public class IdentifiedFace
    {
        public FaceClassProperties Person { get; set; }
        public Percentage Similarity { get; set; }
        public DateTime IdentTime { get; set; }
    }

    /// <summary>
    /// Flat record of one face trace. It holds the channel, time, matched person, groups, photo,
    /// identification data, parameters, attributes and the flags set on the trace.
    /// </summary>
    public class TraceInfo
    {
        public Guid ID { get; set; }
        public ChannelMarker Channel { get; set; }
        public DateTime Timestamp { get; set; }
        public Guid? PersonID { get; set; }
        public IReadOnlyList<Guid> Groups { get; set; }
        public int Confidence { get; set; }
        public Photo Photo { get; set; }
        public FaceIdentificationProperties Identification { get; set; }
        public FaceParameters Parameters { get; set; }
        public FaceAttributes Attributes { get; set; }
        public bool IsInExclusionList { get; set; }
        public bool IsUnique { get; set; }
        public int Cluster { get; set; }
    }

    /// <summary>
    /// Root of the detected-object hierarchy. Every object carries an ID and a System.Drawing
    /// bounding box.
    /// </summary>
    public abstract class AnalyticsObject
    {
        public Guid ID { get; set; }
        public RectangleF BoundingBox { get; set; }
    }

    public class BaseObject : AnalyticsObject
    {
        public ObjectClassType ClassType { get; set; }
    }

    public class TrackedObject : AnalyticsObject
    {
        public float Distance { get; set; }
        public TimeSpan Lifetime { get; set; }
        public float Speed { get; set; }

        /// <summary>
        /// The path as a read-only list of points. Distance, Lifetime and Speed sit beside it as
        /// separate values.
        /// </summary>
        public IReadOnlyList<PointF> Trajectory { get; set; }
    }

    /// <summary>
    /// Adds a confidence and optional links: ObjectID, a match percentage and a PersistentID. Each
    /// of these may be null when no link exists.
    /// </summary>
    public abstract class RecognizedObject : AnalyticsObject
    {
        public int Confidence { get; set; }
        public Guid? ObjectID { get; set; }

        public Percentage? IdentifyMatch { get; set; }
        public Guid? PersistentID { get; set; }
    }

    /// <summary>
    /// Base class for recognized object properties
    /// </summary>
    public abstract class RecognizedProperties
    {
    }

    /// <summary>
    /// Base for the stored class of a known object. Source keeps the name and raw bytes of where
    /// the class came from.
    /// </summary>
    public abstract class ClassProperties
    {
        public Guid ID { get; set; }
        public string Information { get; set; }
        public ClassSource Source { get; set; }
    }

    public class ClassSource
    {
        public string SourceName { get; set; }
        public byte[] SourceData { get; set; }
    }

    public abstract class IdentificationProperties
    {
        public string Engine { get; }
        public byte[] Serialized { get; }

        /// <summary>
        /// Engine and Serialized are set once here. The array is stored by reference, so later
        /// writes by the caller to the same array show through Serialized.
        /// </summary>
        public IdentificationProperties(string engine, byte[] serialized)
        {
            Engine = engine;
            Serialized = serialized;
        }
    }

    /// <summary>
    /// Adds strongly typed recognition data. RPT must derive from RecognizedProperties.
    /// </summary>
    public abstract class GenericRecognizedObject<RPT> : RecognizedObject
        where RPT : RecognizedProperties
    {
        public RPT RecognizedData { get; set; }
    }

    /// <summary>
    /// Extends recognition with typed class data and identification data. Each type argument is
    /// bound to its own base class.
    /// </summary>
    public abstract class GenericIdentifiedObject<RPT, CPT, IPT> : GenericRecognizedObject<RPT>
        where RPT : RecognizedProperties
        where CPT : ClassProperties
        where IPT : IdentificationProperties
    {
        public CPT ClassData { get; set; }
        public IPT IdentificationData { get; set; }
    }

    public class FaceRecognizedProperties : RecognizedProperties
    {
        public FaceView View { get; set; }
        public PointF LeftEye { get; set; }
        public PointF RightEye { get; set; }
    }

    public class PersonInformation
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string MiddleName { get; set; }
        public Gender Gender { get; set; }
        public DateTime Birthdate { get; set; }

        /// <summary>
        /// Builds a record from name parts only. Birthdate is set to a fixed constant date instead
        /// of DateTime's default, and Gender is set to Unknown.
        /// </summary>
        public static PersonInformation FromName(string firstName, string middleName, string lastName)
        {
            return new PersonInformation()
            {
                FirstName = firstName, MiddleName = middleName, LastName = lastName,
                Birthdate = new DateTime(2000, 01, 01),
                Gender = Gender.Unknown
            };
        }
    }

    public class FaceClassProperties : ClassProperties
    {
        public PersonInformation PersonInformation { get; }
        public Photo Photo { get; set; }
        public IReadOnlyList<PersonGroup> Groups { get; set; }
        public DateTime AddedAt { get; set; }
        public bool IsDeleted { get; set; }

        /// <summary>
        /// PersonInformation is required and get-only, so each face class keeps the person record
        /// it was built with. Photo, Groups and the other members stay settable.
        /// </summary>
        public FaceClassProperties(PersonInformation personInformation)
        {
            PersonInformation = personInformation ?? throw new ArgumentNullException(nameof(personInformation));
        }
    }

    public class FaceIdentificationProperties : IdentificationProperties
    {
        public FaceIdentificationProperties(string engine, byte[] serialized) : base(engine, serialized)
        {
        }
    }

    public class FaceParameters
    {
        public float Age { get; set; }
        public Gender Gender { get; set; }
        public Emotion Emotion { get; set; }
    }

    public class FaceAttributes
    {
        public bool? Mask { get; set; }
    }

    /// <summary>
    /// Ties the three face-specific property types into the generic identified-object shape. It
    /// then adds parameters, liveness and attributes.
    /// </summary>
    public class FaceObject : GenericIdentifiedObject<FaceRecognizedProperties, FaceClassProperties,
        FaceIdentificationProperties>
    {
        public FaceParameters Parameters { get; set; }
        public Liveness FaceLiveness { get; set; }
        public FaceAttributes Attributes { get; set; }
    }

    /// <summary>
    /// Adds no members. Like the vehicle, animal and other empty subclasses below, the concrete
    /// type alone tells which kind of object was recognized.
    /// </summary>
    public class HumanObject : RecognizedObject
    {
    }

    public class FeatureProperties : RecognizedProperties
    {
        /// <summary>
        /// Nullable, so a feature may have no class colour.
        /// </summary>
        public Color? ClassColor { get; set; }
    }

    public class FeatureObject : GenericRecognizedObject<FeatureProperties>
    {
    }

    public class VehicleObject : RecognizedObject
    {
    }

    public class MotobikeObject : RecognizedObject
    {
    }

    public class BicycleObject : RecognizedObject
    {
    }

    public class BusObject : RecognizedObject
    {
    }

    public class TrainObject : RecognizedObject
    {
    }

    public class PetObject : RecognizedObject
    {
    }

    public class BirdObject : RecognizedObject
    {
    }

    public class StockObject : RecognizedObject
    {
    }

    public class AirplaneObject : RecognizedObject
    {
    }

    /// <summary>
    /// Beyond the base recognition data, a plate carries only its formatted text.
    /// </summary>
    public class LicensePlate : RecognizedObject
    {
        public string FormattedText { get; set; }
    }

    public class CodeProperties
    {
        public string CodeType { get; set; }
    }

    /// <summary>
    /// Holds decoded text plus properties that name the code type.
    /// </summary>
    public class CodeObject : RecognizedObject
    {
        public string Text { get; set; }
        public CodeProperties Properties { get; set; }
    }

    public class PersonGroup
    {
        public Guid ID { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// The group colour is kept as a raw unsigned integer, not as a Color.
        /// </summary>
        public uint Color { get; set; }
    }

    /// <summary>
    /// One appearance of an object over a time span. It holds the frames captured for it and an
    /// optional persistent identity with a match percentage. HasBeenFixed and IsFake are flags
    /// stored alongside.
    /// </summary>
    public class ObjectAppearance
    {
        public Guid ID { get; set; }

        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }

        public IReadOnlyList<PhotoWithData> Frames { get; set; }

        public Guid? PersistentID { get; set; }
        public Percentage? Match { get; set; }
        public bool HasBeenFixed { get; set; }
        public ChannelMarker Channel { get; set; }
        public FaceParameters Parameters { get; set; }
        public FaceAttributes Attributes { get; set; }
        public bool IsFake { get; set; }
    }

    /// <summary>
    /// One identification in a person's history. IdentID and Match are nullable, so an entry can
    /// lack an identity or a score.
    /// </summary>
    public class HistoryAppearance
    {
        public Guid? IdentID { get; set; }
        public ClassSource ClassSource { get; set; }
        public int? Match { get; set; }
        public DateTime IdentTime { get; set; }
        public IReadOnlyList<PersonGroup> Lists { get; set; }
    }

    public class PhotoWithData
    {
        public Photo Image { get; }
        public int Confidence { get; }
        public RectangleF Region { get; }

        /// <summary>
        /// Fields are set only here. The image and region are stored without checks.
        /// </summary>
        public PhotoWithData(Photo image, int confidence, RectangleF region)
        {
            Image = image;
            Confidence = confidence;
            Region = region;
        }
    }

    public class AuthorizedUser
    {
        public string Name { get; }

        /// <summary>
        /// Null is rejected, but an empty name is accepted.
        /// </summary>
        public AuthorizedUser(string name)
        {
            Name = name ?? throw new ArgumentNullException(nameof(name));
        }
    }

    public class UnknownUser : AuthorizedUser
    {
        /// <summary>
        /// Gives every unknown user the same fixed name, so code that checks for a user always
        /// receives one.
        /// </summary>
        public UnknownUser() : base("unknown")
        {
        }
    }

    public class AuthorizedRequest
    {
        public AuthorizedUser User { get; }

        /// <summary>
        /// The constructor is protected, so a request can only be built through a subclass. Every
        /// subclass passes its user here, and a null user throws ArgumentNullException.
        /// </summary>
        protected AuthorizedRequest(AuthorizedUser user)
        {
            User = user ?? throw new ArgumentNullException(nameof(user));
        }
    }

    public class IdentifiedPersonAddRequest : AuthorizedRequest
    {
        /// <summary>
        /// The wrapped request is private. Only the members forwarded below are exposed.
        /// </summary>
        private PersonAddRequest AddRequest { get; }

        /// <summary>
        /// Takes its user from the wrapped request. The properties below read the wrapped request
        /// each time they are used, so later changes to it show through.
        /// </summary>
        public IdentifiedPersonAddRequest(PersonAddRequest addRequest) : base(addRequest.User)
        {
            AddRequest = addRequest ?? throw new ArgumentNullException(nameof(addRequest));
        }

        public PersonInformation PersonInformation => AddRequest.PersonInformation;

        public string Comment => AddRequest.Comment;

        public ClassSource Source => AddRequest.Source;

        public IReadOnlyList<PersonGroup> Groups => AddRequest.Groups;

        /// <summary>
        /// Unlike the forwarded members, the identification and both photos are held here and set
        /// separately. The wrapped request's Photo is not forwarded.
        /// </summary>
        public FaceIdentificationProperties Identification { get; set; }

        public Photo OriginalPhoto { get; set; }
        public Photo DisplayPhoto { get; set; }
    }

    public class PersonAddRequest : AuthorizedRequest
    {
        public PersonInformation PersonInformation { get; set; }
        public string Comment { get; set; }
        public ClassSource Source { get; set; }
        public Photo Photo { get; set; }
        public IReadOnlyList<PersonGroup> Groups { get; set; }

        public PersonAddRequest(AuthorizedUser user) : base(user)
        {
        }
    }

    public class FindFacesRequest : AuthorizedRequest
    {
        public DateTime? StartTime { get; set; }
        public DateTime? EndTime { get; set; }
        public IReadOnlyList<ChannelMarker> Channels { get; set; }
        public bool? OrderByDescending { get; set; }
        public int? Count { get; set; }
        /// <summary>
        /// Filters run through include/exclude rules: by person, age range, gender, emotion and
        /// attribute values.
        /// </summary>
        public FindFaceFilters Filters { get; set; }

        public FindFacesRequest(AuthorizedUser user) : base(user)
        {
        }
    }

    public class FindFaceFilters
    {
        public IncludeExcludeRule<Guid> Persons { get; set; }
        public IncludeExcludeRule<IntInterval> Age { get; set; }
        public IncludeExcludeRule<Gender> Gender { get; set; }
        public IncludeExcludeRule<Emotion> Emotion { get; set; }
        public IncludeExcludeRule<bool?> Attributes { get; set; }
    }

    /// <summary>
    /// Either bound may be null, and a null bound does not limit the range.
    /// </summary>
    public class IntInterval
    {
        public int? Min { get; }
        public int? Max { get; }

        public IntInterval(int? min, int? max)
        {
            Min = min;
            Max = max;
        }

        /// <summary>
        /// Uses lifted comparisons, where comparing an int with a null bound is false, so a null
        /// side never rejects. With Min 18 and Max null, age 17 fails (17 &lt; 18), while 18 and 90
        /// pass, so both bounds are inclusive.
        /// </summary>
        public bool IsInRange(int age)
        {
            if (age < Min)
                return false;

            if (age > Max)
                return false;

            return true;
        }
    }

    public class HistoryRequest : AuthorizedRequest
    {
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        /// <summary>
        /// The element type is nullable Guid, so the list can hold null entries.
        /// </summary>
        public IReadOnlyList<Guid?> PersistentIds { get; set; }
        public IReadOnlyList<ChannelMarker> Channels { get; set; }

        public HistoryRequest(AuthorizedUser user) : base(user)
        {
        }
    }

    public class GetFaceTracesRequest : AuthorizedRequest
    {
        public IReadOnlyList<Guid> TraceIds { get; set; }
        public bool WithImages { get; set; }

        public GetFaceTracesRequest(AuthorizedUser user) : base(user)
        {
        }
    }

    /// <summary>
    /// Abstract base for searches over a time window with a confidence threshold. Its constructor
    /// is public, but it can only run through a subclass.
    /// </summary>
    public abstract class ObjectSearchRequest : AuthorizedRequest
    {
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public Percentage Confidence { get; set; }

        public ObjectSearchRequest(AuthorizedUser user) : base(user)
        {
        }
    }

    public class SearchByTraceRequest : ObjectSearchRequest
    {
        /// <summary>
        /// Searches by an existing trajectory, while SearchByPhotoRequest supplies a photo instead.
        /// </summary>
        public Guid TrajectoryID { get; set; }

        public SearchByTraceRequest(AuthorizedUser user) : base(user)
        {
        }
    }

    public class SearchByPhotoRequest : ObjectSearchRequest
    {
        public Photo Photo { get; set; }

        public SearchByPhotoRequest(AuthorizedUser user) : base(user)
        {
        }
    }

    public class UpdateGroupsRequest : AuthorizedRequest
    {
        public IReadOnlyList<PersonGroup> Groups { get; set; }

        public UpdateGroupsRequest(AuthorizedUser user) : base(user)
        {
        }
    }

    public class EditPersonRequest : AuthorizedRequest
    {
        public Guid PersonID { get; set; }
        public PersonInformation PersonInformation { get; set; }
        public IReadOnlyList<PersonGroup> Groups { get; set; }
        public string Comment { get; set; }

        public EditPersonRequest(AuthorizedUser user) : base(user)
        {
        }
    }

    public class ModifyAppearanceRequest : AuthorizedRequest
    {
        public Guid TraceID { get; set; }
        /// <summary>
        /// NewClassID is nullable, so a request can carry no new class.
        /// </summary>
        public Guid? NewClassID { get; set; }

        public ModifyAppearanceRequest(AuthorizedUser user) : base(user)
        {
        }
    }

    public class RecentEventsRequest : AuthorizedRequest
    {
        public IReadOnlyList<ChannelMarker> Channels { get; set; }
        public int Count { get; set; }

        public RecentEventsRequest(AuthorizedUser user) : base(user)
        {
        }
    }

    public class UniquePersonRequest : AuthorizedRequest
    {
        public IReadOnlyList<ChannelMarker> Channels { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public TimeSpan Interval { get; set; }
        public IReadOnlyList<Guid> ExcludeGroups { get; set; }
        public double Similarity { get; set; }

        public UniquePersonRequest(AuthorizedUser user) : base(user)
        {
        }
    }

    public class ModifyObjectRequest : AuthorizedRequest
    {
        public Guid PersistentID { get; set; }

        public ModifyObjectRequest(AuthorizedUser user) : base(user)
        {
        }
    }

    public class ModifyAttributesRequest : AuthorizedRequest
    {
        public Guid TraceID { get; set; }
        public bool? Mask { get; set; }
        public Gender? Gender { get; set; }
        public Emotion? Emotion { get; set; }
        /// <summary>
        /// Each field is nullable, so a request can leave any attribute unset.
        /// </summary>
        public float? Age { get; set; }

        public ModifyAttributesRequest(AuthorizedUser user) : base(user)
        {
        }
    }

    public class GetAllPersonsRequest : AuthorizedRequest
    {
        /// <summary>
        /// Defaults to true, so photos are requested unless the caller turns them off.
        /// </summary>
        public bool NeedPhoto { get; set; } = true;

        public GetAllPersonsRequest(AuthorizedUser user) : base(user)
        {
        }
    }

    public class GetPersonsRequest : AuthorizedRequest
    {
        public IReadOnlyList<Guid> PersonsIDs { get; set; }

        public GetPersonsRequest(AuthorizedUser user) : base(user)
        {
        }
    }

    public partial class Photo
    {
        /// <summary>
        /// Both values are wrapped in Lazy, so each is produced only when first asked for and then
        /// cached. The default Lazy mode runs the factory at most once, even under concurrent
        /// access.
        /// </summary>
        private readonly Lazy<byte[]> _jpegLazy;
        private readonly Lazy<Image<Bgr24>> _pixelsLazy;

        /// <summary>
        /// Keeps the byte array as it was given. Decoding into Bgr24 pixels is put off until
        /// GetImage is first called. ImageSharp detects the format from the bytes and the detected
        /// format is discarded. If decoding throws, the default Lazy mode caches that exception,
        /// and later calls throw it again.
        /// </summary>
        private Photo(byte[] bytes)
        {
            _jpegLazy = new Lazy<byte[]>(() => bytes);
            _pixelsLazy = new Lazy<Image<Bgr24>>(() =>
            {
                return SixLabors.ImageSharp.Image.Load<Bgr24>(bytes, out _);
            });
        }

        private byte[] Jpeg => _jpegLazy.Value;

        private Image<Bgr24> Pixels => _pixelsLazy.Value;

        public static Photo FromPixels(Image<Bgr24> pixels)
        {
            return new Photo(pixels);
        }

        /// <summary>
        /// The bytes are not checked here. Bad data only fails when GetImage first decodes it.
        /// </summary>
        public static Photo FromJpeg(byte[] bytes)
        {
            return new Photo(bytes);
        }

        /// <summary>
        /// Returns the same cached image on every call. Callers share one instance, so disposing or
        /// changing it affects everyone who uses this Photo later.
        /// </summary>
        public Image<Bgr24> GetImage()
        {
            return Pixels;
        }

        /// <summary>
        /// Returns the stored array itself, not a copy.
        /// </summary>
        public byte[] GetJpeg()
        {
            return Jpeg;
        }

        [Obsolete("Do not use")]
        public static Photo Detect(byte[] bytes)
        {
            return new Photo(bytes);
        }

        [Obsolete("Do not use")]
        public static Photo FromPng(byte[] bytes)
        {
            return new Photo(bytes);
        }
    }

    /// <summary>
    /// Describes one picture held in a single unmanaged buffer. Index 0 is the first plane; indexes
    /// 1 and 2 are the extra planes of planar formats and are 0 when the format lacks them. Bpp is
    /// the average bits per pixel across all planes.
    /// </summary>
    public class RasterImage : IDisposable
    {
        public UnmanagedArray Data { get; }
        public RasterType RasterType { get; }
        public int Bpp { get; }

        public int Width { get; }
        public int Height { get; }

        public int Width0 { get; }
        public int Width1 { get; }
        public int Width2 { get; }

        public int Height0 { get; }
        public int Height1 { get; }
        public int Height2 { get; }

        public int Stride0 { get; }
        public int Stride1 { get; }
        public int Stride2 { get; }


        public int Size0 { get; }
        public int Size1 { get; }
        public int Size2 { get; }

        public IntPtr Plane0 { get; }
        public IntPtr Plane1 { get; }
        public IntPtr Plane2 { get; }

        /// <summary>
        /// Computes width, height, stride, byte size and start offset for each plane of the chosen
        /// format. It then requires the buffer to hold exactly width * height * Bpp / 8 bytes and
        /// turns the offsets into plane pointers. For 640x480 YUV420, planes 0, 1 and 2 hold
        /// 307200, 76800 and 76800 bytes at offsets 0, 307200 and 384000, for 460800 bytes in all.
        /// </summary>
        private RasterImage(int width, int height, RasterType rasterType, UnmanagedArray data)
        {
            if (width <= 0)
                throw new ArgumentOutOfRangeException(nameof(width), $"Width is incorrect: {width}.");
            if (height <= 0)
                throw new ArgumentOutOfRangeException(nameof(height), $"Height is incorrect: {height}.");

            RasterType = rasterType;
            Width = width;
            Height = height;
            int planeOffset0, planeOffset1, planeOffset2;
            switch (rasterType)
            {
                case RasterType.BGR24:
                {
                    Bpp = 24;
                    Stride0 = width * 3;
                    Stride1 = 0;
                    Stride2 = 0;

                    Size0 = width * height * 3;
                    Size1 = 0;
                    Size2 = 0;

                    Width0 = width;
                    Width1 = 0;
                    Width2 = 0;

                    Height0 = height;
                    Height1 = 0;
                    Height2 = 0;

                    planeOffset0 = 0;
                    // An offset of -1 marks a plane the format does not have. GetPtr turns it into
                    // IntPtr.Zero.
                    planeOffset1 = -1;
                    planeOffset2 = -1;
                    break;
                }

                case RasterType.YUV420:
                {
                    // 12 bits per pixel: a full-size 8-bit plane 0, plus two planes at half width
                    // and half height. Halves use integer division, so odd sizes round down.
                    Bpp = 12;
                    Stride0 = width;
                    Stride1 = width / 2;
                    Stride2 = width / 2;

                    Size0 = width * height;
                    Size1 = width * height / 4;
                    Size2 = width * height / 4;

                    Width0 = width;
                    Width1 = width / 2;
                    Width2 = width / 2;

                    Height0 = height;
                    Height1 = height / 2;
                    Height2 = height / 2;

                    planeOffset0 = 0;
                    planeOffset1 = width * height;
                    planeOffset2 = width * height * 5 / 4;
                    break;
                }

                // Semi-planar 4:2:0: the luma plane, then one plane of interleaved chroma pairs as
                // wide as the luma and half as high.
                case RasterType.NV12:
                case RasterType.NV21:
                {
                    // Stride2, Size2, Width2 and Height2 are not assigned in this branch, so they
                    // stay 0, matching the absent third plane.
                    Bpp = 12;
                    Stride0 = width;
                    Stride1 = width;
                    Size0 = width * height;
                    Size1 = width * height / 2;
                    Width0 = width;
                    Width1 = width / 2;
                    Height0 = height;
                    Height1 = height / 2;

                    planeOffset0 = 0;
                    planeOffset1 = width * height;
                    planeOffset2 = -1;
                    break;
                }

                default:
                    throw new ArgumentOutOfRangeException(nameof(rasterType), $"Unknown raster type: {rasterType}.");
            }

            // For 640x480 this gives 921600 bytes for BGR24 and 460800 bytes for the 12-bit
            // formats. These match the sizes Create allocates.
            var dataSize = width * height * Bpp / 8;
            if (data == null)
                throw new ArgumentNullException(nameof(data));
            // The buffer must match the computed size exactly, or the plane pointers could point
            // past its end.
            if (data.Size != dataSize)
                throw new ArgumentException("Raster data size is incorrect!", nameof(data));

            Data = data ?? throw new ArgumentNullException(nameof(data));
            Plane0 = GetPtr(data, planeOffset0);
            Plane1 = GetPtr(data, planeOffset1);
            Plane2 = GetPtr(data, planeOffset2);
        }

        /// <summary>
        /// Adds the byte offset to the buffer's raw handle. The pointer stays valid only while Data
        /// is not disposed.
        /// </summary>
        private static IntPtr GetPtr(SafeHandle data, int offset)
        {
            if (offset < 0)
                return IntPtr.Zero;

            return data.DangerousGetHandle() + offset;
        }

        public static RasterImage CreateBgr24(int width, int height)
        {
            // Three bytes per pixel in one packed plane.
            var data = new UnmanagedArray(width * height * 3);
            return new RasterImage(width, height, RasterType.BGR24, data);
        }

        public static RasterImage CreateYuv420(int width, int height)
        {
            // 1.5 bytes per pixel covers the full plane 0 plus two quarter-size planes.
            var data = new UnmanagedArray(width * height * 3 / 2);
            return new RasterImage(width, height, RasterType.YUV420, data);
        }

        /// <summary>
        /// Routes to the format-specific factory. NV12 and NV21 get the same 1.5 bytes per pixel as
        /// YUV420. An unknown type throws before any memory is allocated.
        /// </summary>
        public static RasterImage Create(int width, int height, RasterType rasterType)
        {
            switch (rasterType)
            {
                case RasterType.BGR24:
                    return CreateBgr24(width, height);
                case RasterType.YUV420:
                    return CreateYuv420(width, height);
                case RasterType.NV12:
                case RasterType.NV21:
                    return new RasterImage(width, height, rasterType, new UnmanagedArray(width * height * 3 / 2));
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// The clone gets its own newly allocated buffer of the same size and format, filled from
        /// this image's memory. It must be disposed separately.
        /// </summary>
        public RasterImage Clone()
        {
            var image = Create(Width, Height, RasterType);
            MemoryExtensions.CopyFrom(image.Data, Data.DangerousGetHandle());
            return image;
        }

        /// <summary>
        /// The start of the picture's memory, where plane 0 begins.
        /// </summary>
        public IntPtr DataPtr => Data.DangerousGetHandle();

        /// <summary>
        /// Fills the picture from memory that holds Data.Size bytes in the same layout.
        /// </summary>
        public void CopyFrom(IntPtr source) => Data.CopyFrom(source);

        /// <summary>
        /// Writes the whole buffer, Data.Size bytes, to the destination. The destination must have
        /// room for all of it.
        /// </summary>
        public void CopyTo(IntPtr destination) => Data.CopyTo(destination);

        /// <summary>
        /// Frees the buffer. After this, DataPtr and every plane pointer must no longer be used.
        /// </summary>
        public void Dispose() => Data.Dispose();

        /// <summary>
        /// Copies all Data.Size bytes, every plane, into a new managed array.
        /// </summary>
        public byte[] ToByteArray()
        {
            var buffer = new byte[Data.Size];
            Marshal.Copy(Data.DangerousGetHandle(), buffer, 0, buffer.Length);
            return buffer;
        }

        /// <summary>
        /// Reuses the caller's array only if its length equals Data.Size; otherwise the ref
        /// parameter gets a new array. The size check runs before the type check, so for a format
        /// other than YUV420 the array may already have been replaced when
        /// ArgumentOutOfRangeException is thrown.
        /// </summary>
        public void CopyToNV21(ref byte[] buffer)
        {
            var size = Data.Size;
            if (buffer == null || buffer.Length != size)
                buffer = new byte[size];

            switch (RasterType)
            {
                case RasterType.YUV420:
                    ConvertYUV420ToNV21(buffer);
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// The output is sized to plane 0 alone. For 640x480 that is 307200 bytes.
        /// </summary>
        public void CopyToGray(ref byte[] buffer)
        {
            var size = Size0;
            if (buffer == null || buffer.Length != size)
                buffer = new byte[size];
            switch (RasterType)
            {
                case RasterType.YUV420:
                    ConvertYUV420ToGray(buffer);
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Copies plane 0 unchanged, then interleaves the two quarter-size planes after it. Each
        /// step writes one byte from plane 2 and then the matching byte from plane 1. For 640x480
        /// that is 76800 pairs, or 153600 bytes, filling the buffer to 460800 bytes.
        /// </summary>
        private unsafe void ConvertYUV420ToNV21(byte[] buffer)
        {
            Marshal.Copy(Plane0, buffer, 0, Size0);

            var ptrUV = (byte*)Plane1.ToPointer();
            var ptrVU = (byte*)Plane2.ToPointer();
            var end = ptrVU + Size2;

            // Pins the managed array so its address cannot move while the raw pointers write into
            // it.
            fixed (byte* dstPtr = buffer)
            {
                var dst = dstPtr + Size0;

                while (ptrVU < end)
                {
                    *dst++ = *ptrVU++;
                    *dst++ = *ptrUV++;
                }
            }
        }

        /// <summary>
        /// Plane 0 of a YUV420 picture is the 8-bit grayscale image, so one copy of it is enough.
        /// </summary>
        private void ConvertYUV420ToGray(byte[] buffer)
        {
            Marshal.Copy(Plane0, buffer, 0, Size0);
        }
    }

    /// <summary>
    /// Stored form of a frame event: the channel it came from, the event and its image.
    /// </summary>
    public class StoredEvent : IStoredEventWithImage<FrameEvent>
    {
        public ChannelMarker Channel { get; set; }
        public Photo Image { get; set; }
        public FrameEvent Event { get; set; }
    }

    /// <summary>
    /// Unlike StoredEvent, this carries no image, only the channel and the heat map event.
    /// </summary>
    public class StoredHeatMapEvent : IStoredEvent<HeatMapStoreEvent>
    {
        public ChannelMarker Channel { get; set; }
        public HeatMapStoreEvent Event { get; set; }
    }

    public class StoredActivityArchiveEvent : IStoredEvent<ActivityUpdateIntervalEvent>
    {
        public ChannelMarker Channel { get; set; }
        public ActivityUpdateIntervalEvent Event { get; set; }
    }
    
    /// <summary>
    /// Besides the frame image, keeps a separate NumberImage for the recognized wagon.
    /// </summary>
    public class StoredWagonRecognizedEvent : IStoredEventWithImage<WagonEvent>
    {
        public ChannelMarker Channel { get; set; }
        public Photo Image { get; set; }
        public Photo NumberImage { get; set; }
        public WagonEvent Event { get; set; }
    }

    /// <summary>
    /// Besides the frame image, keeps a separate CodeImage for the recognized code.
    /// </summary>
    public class StoredCodeRecognizedEvent : IStoredEventWithImage<CodeRecognitionEvent>
    {
        public ChannelMarker Channel { get; set; }
        public Photo Image { get; set; }
        public Photo CodeImage { get; set; }
        public CodeRecognitionEvent Event { get; set; }
    }
}
