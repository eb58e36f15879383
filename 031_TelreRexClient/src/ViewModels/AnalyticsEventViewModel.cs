using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;
using TelreRex.Play;
using TelreRex.Play.Decoding;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// One analytics event as the client shows it: the server's event, the name of its channel, its
    /// decoded pictures (Picture from the event's frame, ExtraPicture from its scene) and the units
    /// its values are shown in. ID and Timestamp are read from the event each time, so a change of
    /// the event shows through.
    /// </summary>
    public class AnalyticsEventViewModel : NotifyObject, IServerEvent, IAnalyticsEntity, IEventVisitable
    {
        private string _channelName;
        private BitmapSource _picture;
        private BitmapSource _extraPicture;

        public AnalyticsEventViewModel(AnalyticsEvent @event, MeasurementUnitsSettings unitsSettings)
        {
            Event = @event ?? throw new ArgumentNullException(nameof(@event));
            UnitsSettings = unitsSettings;
        }

        public AnalyticsEvent Event { get; }

        public MeasurementUnitsSettings UnitsSettings { get; }

        public string ID => Event.ID;

        public Marker Source => Event.Source;

        public Marker OriginalSource => Event.OriginalSource;

        public DateTime Timestamp => Event.Timestamp;

        public ObjectClassType ObjectClassType => Event.ObjectClassType;

        /// <summary>
        /// The event's region in frame coordinates.
        /// </summary>
        public Rect Region => Event.Region.ToWpfRect();

        public string ChannelName
        {
            get => _channelName;
            set => SetProperty(ref _channelName, value);
        }

        public BitmapSource Picture
        {
            get => _picture;
            set => SetProperty(ref _picture, value);
        }

        public BitmapSource ExtraPicture
        {
            get => _extraPicture;
            set => SetProperty(ref _extraPicture, value);
        }

        /// <summary>
        /// Lets go of the pictures once the event leaves the view that showed it.
        /// </summary>
        public void Clear()
        {
            Picture = null;
            ExtraPicture = null;
        }

        public virtual bool WasEdited => false;

        /// <summary>
        /// Decodes the event's frame and scene; a missing one leaves its picture null.
        /// </summary>
        public virtual async Task DecodeImagesAsync(IBitmapSourceDecoder decoder, CancellationToken cancellationToken)
        {
            if (decoder == null)
                throw new ArgumentNullException(nameof(decoder));

            var pictureTask = decoder.DecodeAsync(Event.Frame, null, cancellationToken);
            var extraPictureTask = decoder.DecodeAsync(Event.Scene, null, cancellationToken);
            Picture = await pictureTask.ConfigureAwait(false);
            ExtraPicture = await extraPictureTask.ConfigureAwait(false);
        }

        /// <summary>
        /// Joins a later event of the same trace; a single event keeps its own data.
        /// </summary>
        public virtual void AddEvent(AnalyticsEventViewModel ev)
        {
        }

        public virtual void Accept(IEventVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
