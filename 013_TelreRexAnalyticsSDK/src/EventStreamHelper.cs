/*
 * Builds per-event-type picture settings. Four factory methods each return a new
 * FilterEventSettings that pairs an event type with one of the four combinations of the
 * object-picture and scene-picture flags. A static list, marked obsolete, uses three of these
 * factories to preset picture settings for a fixed set of event types. Every call returns a new
 * instance, so a caller can change one result without affecting any other.
 */
using System;
using System.Collections.Generic;

namespace TelreRex.Analytics.SDK
{
    public static class EventStreamHelper
    {
        /// <summary>
        /// Requests the whole-scene picture and not the object picture; the list below uses this
        /// for most event types.
        /// </summary>
        public static FilterEventSettings CreateSceneFilter(EventType eventType)
        {
            return new FilterEventSettings
                   {
                       EventType = eventType,
                       IncludeObjectPicture = false,
                       IncludeScenePicture = true,
                   };
        }

        /// <summary>
        /// The inverse of the scene filter: the object picture is on and the scene picture is off.
        /// </summary>
        public static FilterEventSettings CreateObjectFilter(EventType eventType)
        {
            return new FilterEventSettings
                   {
                       EventType = eventType,
                       IncludeObjectPicture = true,
                       IncludeScenePicture = false,
                   };
        }

        /// <summary>
        /// Both pictures are requested; the list below uses this only for the license plate events.
        /// </summary>
        public static FilterEventSettings CreateBothFilters(EventType eventType)
        {
            return new FilterEventSettings
                   {
                       EventType = eventType,
                       IncludeObjectPicture = true,
                       IncludeScenePicture = true,
                   };
        }

        /// <summary>
        /// Keeps the event type but asks for no pictures at all; no entry of the list below uses
        /// it.
        /// </summary>
        public static FilterEventSettings CreateEmptyFilter(EventType eventType)
        {
            return new FilterEventSettings
                   {
                       EventType = eventType,
                       IncludeObjectPicture = false,
                       IncludeScenePicture = false,
                   };
        }

        /// <summary>
        /// Built once when the class is first used, with 38 entries and no repeated event type.
        /// FaceDetected, HumanDetected and ObjectDetected get the object picture, the three license
        /// plate events get both, and the other 32 get the scene picture, including the Appeared,
        /// Disappeared, Identified and Hidden face events. The list is mutable and shared, so a
        /// caller that adds, removes or edits entries changes it for every other user. The Obsolete
        /// mark flags any code that refers to it.
        /// </summary>
        [Obsolete]
        public static readonly List<FilterEventSettings> AllEventsWithPictures = new List<FilterEventSettings>
                                                                                 {
                                                                                     CreateObjectFilter(EventType.FaceDetected),
                                                                                     CreateSceneFilter(EventType.MotionDetected),
                                                                                     CreateSceneFilter(EventType.ObjectLeft),
                                                                                     CreateSceneFilter(EventType.ObjectRemoved),
                                                                                     CreateSceneFilter(EventType.LineCrossedIn),
                                                                                     CreateSceneFilter(EventType.LineCrossedOut),
                                                                                     CreateSceneFilter(EventType.IntrusionEntered),
                                                                                     CreateSceneFilter(EventType.IntrusionExited),
                                                                                     CreateSceneFilter(EventType.Defocused),
                                                                                     CreateSceneFilter(EventType.LightsOff),
                                                                                     CreateSceneFilter(EventType.LightsOn),
                                                                                     CreateSceneFilter(EventType.LossOfVideo),
                                                                                     CreateSceneFilter(EventType.SceneChanged),
                                                                                     CreateSceneFilter(EventType.CounterIn),
                                                                                     CreateSceneFilter(EventType.CounterOut),
                                                                                     CreateSceneFilter(EventType.FireDetected),
                                                                                     CreateSceneFilter(EventType.SmokeDetected),
                                                                                     CreateSceneFilter(EventType.LoudSoundDetected),
                                                                                     CreateSceneFilter(EventType.LowSpeed),
                                                                                     CreateSceneFilter(EventType.HighSpeed),
                                                                                     CreateSceneFilter(EventType.WrongDirection),
                                                                                     CreateSceneFilter(EventType.FaceAppeared),
                                                                                     CreateSceneFilter(EventType.FaceDisappeared),
                                                                                     CreateSceneFilter(EventType.FaceIdentified),
                                                                                     CreateSceneFilter(EventType.FaceNotIdentified),
                                                                                     CreateSceneFilter(EventType.HumanAppeared),
                                                                                     CreateObjectFilter(EventType.HumanDetected),
                                                                                     CreateSceneFilter(EventType.ObjectAppeared),
                                                                                     CreateObjectFilter(EventType.ObjectDetected),
                                                                                     CreateSceneFilter(EventType.ObjectDisappeared),
                                                                                     CreateSceneFilter(EventType.FaceHidden),
                                                                                     CreateSceneFilter(EventType.ZoneInactive),
                                                                                     CreateSceneFilter(EventType.WagonNumberRecognized),
                                                                                     CreateBothFilters(EventType.LicensePlateRecognition),
                                                                                     CreateBothFilters(EventType.LicensePlateNotRecognized),
                                                                                     CreateBothFilters(EventType.LicensePlateNotFound),
                                                                                     CreateSceneFilter(EventType.NoFaceMaskDetected),
                                                                                     CreateSceneFilter(EventType.HumanInDangerDetected)
                                                                                 };
    }
}
