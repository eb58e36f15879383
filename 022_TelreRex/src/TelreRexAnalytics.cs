/*
 * Holds video analytics settings as an array of channel objects, each mapping server setting keys
 * such as "face_minsize" and "source" onto properties, plus a people counter nested in every
 * channel. All channel properties have private setters, so code outside these classes can only
 * read them.
 */
using TelreRex.Utils;

namespace TelreRex;

public class TelreRexAnalytics : NotifyObject
{
    public TelreRexAnalytics()
    {
    }

    public class AnalyticsChannel : NotifyObject
    {
        public AnalyticsChannel()
        {
        }

        /// <summary>
        /// Backing fields for the setting properties below; each setter stores its value through
        /// SetProperty.
        /// </summary>
        private bool _isEnabled;
        private bool _substream;
        private int _faceMinSize;
        private int _faceMaxSize;
        private int _faceDetectionAlgorithm;
        private int _videoChannelID;

        [ServerSetting("enabled")]
        public bool IsEnabled
        {
            get => _isEnabled; private set => SetProperty(ref _isEnabled, value);
        }

        [ServerSetting("stream")]
        public bool IsSubstream
        {
            get => _substream; private set => SetProperty(ref _substream, value);
        }

        [ServerSetting("face_algo")]
        public int FaceDetectionAlgorithm
        {
            get => _faceDetectionAlgorithm; private set => SetProperty(ref _faceDetectionAlgorithm, value);
        }

        [ServerSetting("face_minsize")]
        public int FaceMinSize
        {
            get => _faceMinSize; private set => SetProperty(ref _faceMinSize, value);
        }

        [ServerSetting("face_maxsize")]
        public int FaceMaxSize
        {
            get => _faceMaxSize; private set => SetProperty(ref _faceMaxSize, value);
        }

        /// <summary>
        /// The "source" key gives the video channel number that this analytics channel is tied to.
        /// </summary>
        [ServerSetting("source")]
        public int VideoChannelID
        {
            get => _videoChannelID; private set => SetProperty(ref _videoChannelID, value);
        }

        /// <summary>
        /// Each channel creates its own counter, and the get-only property means it is never
        /// replaced.
        /// </summary>
        [ServerSetting("counter")]
        public TelreRexPeopleCounter Counter { get; } = new TelreRexPeopleCounter();
    }

    /// <summary>
    /// The array is built once by ArrayHelper.CreateArray with an argument of 4, and the get-only
    /// property keeps the same array reference.
    /// </summary>
    [ServerSetting("channels")]
    public AnalyticsChannel[] Channels { get; } = ArrayHelper.CreateArray<AnalyticsChannel>(4);
}
