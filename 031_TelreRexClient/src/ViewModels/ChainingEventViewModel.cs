using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using TelreRex.Client.SDK;
using TelreRex.Play.Decoding;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// An event that later events of the same trace join: each joined picture is kept in
    /// AllPictures (the oldest dropped beyond MaxPictureCount), and the shown pictures and
    /// confidence come from the most confident event so far.
    /// </summary>
    public class ChainingEventViewModel : AnalyticsEventViewModel
    {
        /// <summary>
        /// Pictures a chain keeps unless its owner sets another cap.
        /// </summary>
        public const int DefaultMaxPictureCount = 10;

        private readonly ObservableCollection<BitmapSource> _allPictures = new();
        private int _confidence;
        private int _maxPictureCount = DefaultMaxPictureCount;

        public ChainingEventViewModel(AnalyticsEvent @event, MeasurementUnitsSettings unitsSettings, int confidence)
            : base(@event, unitsSettings)
        {
            _confidence = confidence;
            AllPictures = new ReadOnlyObservableCollection<BitmapSource>(_allPictures);
        }

        public int Confidence
        {
            get => _confidence;
            protected set => SetProperty(ref _confidence, value);
        }

        public int MaxPictureCount
        {
            get => _maxPictureCount;
            set
            {
                SetProperty(ref _maxPictureCount, Math.Max(1, value));
                TrimPictures();
            }
        }

        /// <summary>
        /// The pictures of the chain in the order they came.
        /// </summary>
        public ReadOnlyObservableCollection<BitmapSource> AllPictures { get; }

        public override async Task DecodeImagesAsync(IBitmapSourceDecoder decoder, CancellationToken cancellationToken)
        {
            await base.DecodeImagesAsync(decoder, cancellationToken).ConfigureAwait(false);
            AddPicture(Picture);
        }

        public override void AddEvent(AnalyticsEventViewModel ev)
        {
            if (ev == null || ReferenceEquals(ev, this))
                return;

            AddPicture(ev.Picture);

            if (ev is ChainingEventViewModel chain && chain.Confidence >= Confidence)
            {
                Confidence = chain.Confidence;
                Picture = chain.Picture ?? Picture;
                ExtraPicture = chain.ExtraPicture ?? ExtraPicture;
            }
        }

        private void AddPicture(BitmapSource picture)
        {
            if (picture == null)
                return;

            _allPictures.Add(picture);
            TrimPictures();
        }

        private void TrimPictures()
        {
            while (_allPictures.Count > MaxPictureCount)
                _allPictures.RemoveAt(0);
        }
    }
}
