/*
 * Track for face-detection view models. It adds each face region and expires 2 seconds after the
 * newest one.
 */
using System;
using TelreRex.Client.SDK;

namespace TelreRex.Client.ViewModels
{
    public sealed class RecognitionTrack : EventTrack
    {
        public PersonInfoViewModel PersonData { get; private set; }

        public TimeSpan ExtraTime { get; } = TimeSpan.FromSeconds(2);

        public RecognitionTrack(FaceDetectedEventViewModel ev) : base(ev)
        {
            Update(ev);
        }

        public override void Update(AnalyticsEventViewModel ev)
        {
            // Only face-detection view models update the track; any other view model leaves it
            // unchanged.
            if (!(ev is FaceDetectedEventViewModel faceDetectedEvent))
            {
                return;
            }

            // Person data comes from the first event that supplies it, and later events do not
            // replace it.
            if (PersonData == null)
            {
                PersonData = faceDetectedEvent.PersonData;
            }

            Nodes.Enqueue(new TrackRectNode(faceDetectedEvent.Timestamp, faceDetectedEvent.Region));
            DeletedTime = faceDetectedEvent.Timestamp + ExtraTime;
        }
    }
}
