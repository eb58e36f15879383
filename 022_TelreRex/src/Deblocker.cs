/*
 * Adjusts the timestamps of a batch of images in order, asking the subclass for a per-image
 * correction and adding it to each Timestamp. Before each correction, CheckReset compares the
 * image's substream flag with the one seen before. If the flag has changed, it calls Reset so the
 * subclass can drop state built from the other stream.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;

namespace TelreRex
{
    abstract class Deblocker
    {
        bool? _substream, _fromDeltaConnection;

        /// <summary>
        /// Receives the image's position and the batch size, so an implementation can treat the
        /// first or last image differently.
        /// </summary>
        protected abstract TimeSpan GetCorrection(TelreRexImage image, int idx, int count);

        public virtual void Reset()
        {
        }

        public void Process(IReadOnlyList<TelreRexImage> images)
        {
            for (var i = 0; i < images.Count; i++)
            {
                var image = images[i];
                CheckReset(image);
                var correction = GetCorrection(image, i, images.Count);
                image.Timestamp += correction;
            }
        }

        void CheckReset(TelreRexImage image)
        {
            // The first image seen leaves _substream null, so it never triggers a reset.
            if (_substream != null)
            {
                if (_substream != image.IsSubstream)
                {
                    Reset();
                }
            }
            _substream = image.IsSubstream;
            if (!image.IsKeyFrame)
            {
                _fromDeltaConnection = image.FromDeltaConnection;
            }
        }
    }
}
