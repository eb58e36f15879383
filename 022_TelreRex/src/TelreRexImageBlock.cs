/*
 * Base for every image packet. It reads the media header from the body, keeps its fields, and
 * takes the image bytes after the first 12. Deblock asks the subclass to Slice those bytes into
 * chunks, then GetImages makes one TelreRexImage per chunk. Each image carries the header fields,
 * the subclass's codec and flags, and a per-chunk correction from GetCorrection. Deblockers later
 * shift each image's Timestamp, while InitialTimestamp keeps the header time.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using TelreRex.Utils;

namespace TelreRex
{
    internal abstract class TelreRexImageBlock : BinaryMessage
    {
        [PublicAPI] public int KeyFrameIndex { get; }
        [PublicAPI] public byte SourceNumber { get; }
        [PublicAPI] public byte Detector { get; }
        [PublicAPI] public byte EncodingSpeedInRtOrKeyFrameOffsetInPlayer { get; }

        [PublicAPI] public byte DeltaFrameFlagOrSecondFieldInCXFlagOrAudioPayload { get; }
        [PublicAPI] public uint TimeIndex { get; }

        [PublicAPI] public ArraySegment<byte> ImageData { get; }
        internal override bool ShouldBeConfirmed { get; } = true;

        [PublicAPI] public abstract ImageCodecType ImageCodecType { get; }

        public virtual bool IsSubstream { get; }
        public virtual bool IsSingleDelta { get; }
        public virtual bool IsInvertedColors { get; }

        public abstract bool IsKeyFrame { get; }

        /// <summary>
        /// A single scanner instance is shared by all block types for their start-code searches.
        /// </summary>
        protected static readonly ISubsequenceScanner ArrayScanner = new BoyerMooreHorspool();

        protected TelreRexImageBlock([NotNull] byte[] data)
            : base(data)
        {
            var reader = new BytesReader(data);
            var header = reader.Read<MediaHeader>();


            KeyFrameIndex = header.KeyFrameIndex;
            SourceNumber = header.SourceNumber;
            Detector = header.Detector;
            EncodingSpeedInRtOrKeyFrameOffsetInPlayer = header.EncodingSpeedInRtOrKeyFrameOffsetInPlayer;
            DeltaFrameFlagOrSecondFieldInCXFlagOrAudioPayload = header.DeltaFrameFlagOrSecondFieldInCXFlagOrAudioPayload;
            TimeIndex = header.TimeIndex;

            ImageData = Data.Slice(12);
        }

        [PublicAPI]
        public IReadOnlyList<TelreRexImage> Deblock()
        {
            // Slice may return several chunks for one packet, or none, in which case Deblock
            // returns an empty list.
            var chunks = Slice();
            return GetImages(chunks);
        }

        private IReadOnlyList<TelreRexImage> GetImages(IReadOnlyList<ArraySegment<byte>> chunks)
        {
            var images = new TelreRexImage[chunks.Count];
            var previousCorrection = TimeSpan.Zero;

            for (var i = 0; i < images.Length; i++)
            {
                images[i] = ToFrame(chunks[i]);
                // Corrections within one block must not decrease, so each lower one is raised in
                // 2560 ms steps. Example: after 2500 ms, a chunk reading 30 ms becomes 2590 ms.
                while (images[i].InitialCorrection < previousCorrection)
                {
                    images[i].InitialCorrection += TimeSpan.FromMilliseconds(2560);
                }

                previousCorrection = images[i].InitialCorrection;
            }

            return images;
        }

        /// <summary>
        /// Некоторые камеры Dahua не соблюдают формат кадра - на вход приходит несколько кадров,
        /// между которыми нет разделителей.
        /// </summary>
        [PublicAPI]
        [NotNull, ItemNotNull]
        protected abstract IReadOnlyList<ArraySegment<byte>> Slice();

        private TelreRexImage ToFrame(ArraySegment<byte> data)
        {
            // Timestamp and InitialTimestamp start out equal. All images from one block share the
            // header's time, key frame index and flags, and differ only in Data and
            // InitialCorrection.
            var image = new TelreRexImage
            {
                Data = data,
                DeltaFrameFlag = DeltaFrameFlagOrSecondFieldInCXFlagOrAudioPayload,
                KeyFrameIdx = KeyFrameIndex,
                ChannelID = SourceNumber,
                Alarm = (AlarmType)Detector,
                FpsOrArchiveOffset = EncodingSpeedInRtOrKeyFrameOffsetInPlayer,
                Timestamp = TimeConverter.TimeIndexToTime(TimeIndex),
                InitialTimestamp = TimeConverter.TimeIndexToTime(TimeIndex),
                InitialCorrection = GetCorrection(data),
                ImageCodecType = ImageCodecType,
                IsKeyFrame = IsKeyFrame,
                IsSubstream = IsSubstream,
                IsInvertedColors = IsInvertedColors,
                FromDeltaConnection = IsSingleDelta
            };

            return image;
        }

        /// <summary>
        /// Returns zero unless a subclass overrides it; H26XDeltaFrameBlock reads the value from
        /// the byte just before each chunk.
        /// </summary>
        protected virtual TimeSpan GetCorrection(ArraySegment<byte> data)
        {
            return TimeSpan.Zero;
        }
    }
}
