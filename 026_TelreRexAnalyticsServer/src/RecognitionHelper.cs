/*
 * Extension methods that convert face-recognition, appearance, estimation and group data from the
 * Analytics SDK types to the Client SDK types, with gender, groups and days of week converted both
 * ways. Reference inputs that are null convert to null. Enum switches send values they do not list
 * to Unknown. ToObjectAppearance combines the other converters into one appearance record.
 */
using TelreRex.Analytics.SDK;
using TelreRex.Client.SDK;
using TelreRex.UICommon;
using System;
using System.Linq;
using System.Text;

namespace TelreRex.AnalyticsServer;

internal static class RecognitionHelper
{
    public static Client.SDK.FaceRecognitionData GetFaceRecognitionData(this Analytics.SDK.FaceRecognitionData rec)
    {
        if (rec == null)
        {
            return null;
        }

        return new Client.SDK.FaceRecognitionData(rec.PersonID, rec.Match, rec.Attempted);   
    }

    /// <summary>
    /// x itself is dereferenced without a check. A null Frames array stays null, while each null
    /// frame inside it becomes a null entry. SourceMarker comes from the appearance, but
    /// ServerMarker is supplied by the caller.
    /// </summary>
    public static Client.SDK.ObjectAppearance ToObjectAppearance(this Analytics.SDK.ObjectAppearance x, Client.SDK.Marker serverMarker) => new Client.SDK.ObjectAppearance
    {
        ID = x.ID,
        StartTime = x.StartTime,
        EndTime = x.EndTime,
        Frames = x.Frames?.Select(f => ToPhotoWithData(f))
            .ToArray(),
        Recognition = GetFaceRecognitionData(x.Recognition),
        Estimation = GetFaceEstimationData(x.Estimation),
        Attributes = x.Attributes is null ? null : GetFaceAttributesData(x.Attributes),
        HasBeenFixed = x.IsChanged,
        SourceMarker = TypeConverters.ConvertMarker(x.Marker),
        ServerMarker = serverMarker,
        IsFake = x.IsFake,
        Unique = ToUniqueReportProperties(x.Unique)
    };

    private static Client.SDK.UniqueReportProperties? ToUniqueReportProperties(Analytics.SDK.UniqueReportProperties? x)
    {
        if (x is null)
        {
            return null;
        }

        return new Client.SDK.UniqueReportProperties()
        {
            IsInExclusionList = x.IsInExclusionList,
            IsUnique = x.IsUnique,
        };
    }

    public static Client.SDK.PhotoWithData ToPhotoWithData(this Analytics.SDK.PhotoWithData photo)
    {
        if (photo == null)
        {
            return null;
        }

        return new Client.SDK.PhotoWithData
        {
            Frame = VideoMessageFactory.CreateJpeg(photo.Bytes),
            Confidence = photo.Confidence
        };
    }

    public static Client.SDK.FaceAttributesData GetFaceAttributesData(this Analytics.SDK.FaceAttributesData attributes)
    {
        if (attributes == null)
        {
            return null;
        }

        // Only the mask attribute is carried over.
        return new Client.SDK.FaceAttributesData(attributes.Mask.Convert());
    }

    public static Client.SDK.FaceEstimationData GetFaceEstimationData(this Analytics.SDK.FaceEstimationData estimation)
    {
        if (estimation == null)
        {
            return null;
        }

        return new Client.SDK.FaceEstimationData
        {
            Age = estimation.Age,
            Gender = ToGender(estimation.Gender),
            Emotion = ToEmotion(estimation.Emotion)
        };
    }

    /// <summary>
    /// Names differ between the two enums: for example, Neutral maps to None and Happy to Smile.
    /// </summary>
    public static Client.SDK.Emotion ToEmotion(this Analytics.SDK.Emotion emotion)
    {
        return emotion switch
        {
            Analytics.SDK.Emotion.Neutral => Client.SDK.Emotion.None,
            Analytics.SDK.Emotion.Happy => Client.SDK.Emotion.Smile,
            Analytics.SDK.Emotion.Sad => Client.SDK.Emotion.Sadness,
            Analytics.SDK.Emotion.Surprise => Client.SDK.Emotion.Surprise,
            Analytics.SDK.Emotion.Angry => Client.SDK.Emotion.Anger,
            Analytics.SDK.Emotion.Unknown => Client.SDK.Emotion.Unknown,
            _ => Client.SDK.Emotion.Unknown
        };
    }

    public static Client.SDK.Gender ToGender(this Analytics.SDK.Gender gender)
    {
        return gender switch
        {
            Analytics.SDK.Gender.Male => Client.SDK.Gender.Male,
            Analytics.SDK.Gender.Female => Client.SDK.Gender.Female,
            Analytics.SDK.Gender.Unknown => Client.SDK.Gender.Unknown,
            _ => Client.SDK.Gender.Unknown
        };
    }

    /// <summary>
    /// This is the reverse of the gender mapping above, with values it does not list falling back
    /// to Unknown.
    /// </summary>
    public static Analytics.SDK.Gender ToGender(this Client.SDK.Gender gender)
    {
        return gender switch
        {
            Client.SDK.Gender.Male => Analytics.SDK.Gender.Male,
            Client.SDK.Gender.Female => Analytics.SDK.Gender.Female,
            Client.SDK.Gender.Unknown => Analytics.SDK.Gender.Unknown,
            _ => Analytics.SDK.Gender.Unknown
        };
    }
    /// <summary>
    /// server is dereferenced only when groupList is not null. SourceServer is filled from it, and
    /// ToPersonGroup drops it again.
    /// </summary>
    public static GroupList ToGroupList(this PersonGroup groupList,IServer server)
    {
        if (groupList == null)
            return null;
        return new GroupList
        {
            SourceServer = server.Marker,
            Color = groupList.Color,
            ID = groupList.ID,
            Name = groupList.Name,
        };
    }

    public static PersonGroup ToPersonGroup(this GroupList groupList)
    {
        if (groupList == null)
            return null;
        return new PersonGroup
        {
            Color = groupList.Color,
            ID = groupList.ID,
            Name = groupList.Name,
        };
    }

    /// <summary>
    /// Both casts keep the numeric value unchanged, so the result matches only if the two enums
    /// give each day the same underlying value.
    /// </summary>
    public static Analytics.SDK.DaysOfWeek ToSDKDaysOfWeek(this TelreRex.UICommon.DaysOfWeek dayOfWeek)
    {
        return (Analytics.SDK.DaysOfWeek)dayOfWeek;
    }
    public static TelreRex.UICommon.DaysOfWeek ToCommonDaysOfWeek(this Analytics.SDK.DaysOfWeek dayOfWeek)
    {
        return (TelreRex.UICommon.DaysOfWeek)dayOfWeek;
    }
}
