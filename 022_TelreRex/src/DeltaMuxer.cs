/*
 * Merges key and delta frames of a main stream and a substream into one output raised through
 * ImageMuxed, following whichever stream last delivered a key frame. Each stream keeps its last
 * key frame and a queue of pending deltas. All work runs under one lock, so ImageMuxed handlers
 * run while the lock is held. A delta is released only once its key is stored, and switching
 * streams drops the other stream's key and queue.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelreRex
{
    internal class DeltaMuxer
    {
        private readonly object _syncRoot = new object();

        private readonly Queue<TelreRexImageBlock> _mainDeltaFrames = new Queue<TelreRexImageBlock>();
        private readonly Queue<TelreRexImageBlock> _subDeltaFrames = new Queue<TelreRexImageBlock>();

        private StoredKeyFrame _mainKey;
        private StoredKeyFrame _subKey;

        private bool? _isSubstream = null;

        public event EventHandler<TelreRexImageBlock> ImageMuxed;

        public void ProcessFrame(TelreRexImageBlock image)
        {
            lock (_syncRoot)
            {
                if (image.IsKeyFrame)
                {
                    // This is also true for the first key frame, because null differs from either
                    // bool value.
                    bool wasReset = _isSubstream != image.IsSubstream;
                    bool firstFrame = !_isSubstream.HasValue;
                    _isSubstream = image.IsSubstream;

                    if (_isSubstream.Value)
                    {
                        _subKey = new StoredKeyFrame(image);
                    }
                    else
                    {
                        _mainKey = new StoredKeyFrame(image);
                    }

                    // A key on the current stream, or the very first key, is emitted at once.
                    // After a switch, the key waits in storage until ProcessQueue finds a matching
                    // delta.
                    if (!wasReset || firstFrame)
                    {
                        if (_isSubstream.Value)
                        {
                            _subKey.Processed = true;
                        }
                        else
                        {
                            _mainKey.Processed = true;
                        }

                        ImageMuxed?.Invoke(this, image);
                    }

                    if (!wasReset)
                    {
                        return;
                    }

                    // On a switch, the state of the stream being left is dropped, so its stale
                    // deltas are never emitted later.
                    if (image.IsSubstream)
                    {
                        _mainDeltaFrames.Clear();
                        _mainKey = null;
                    }
                    else
                    {
                        _subDeltaFrames.Clear();
                        _subKey = null;
                    }
                }
                else if (image.IsSubstream)
                {
                    // Deltas on a stream with no stored key stay queued until a key for that
                    // stream arrives.
                    _subDeltaFrames.Enqueue(image);
                }
                else
                {
                    _mainDeltaFrames.Enqueue(image);
                }

                if (image.IsSubstream)
                {
                    ProcessQueue(_subKey, _subDeltaFrames);
                }
                else
                {
                    ProcessQueue(_mainKey, _mainDeltaFrames);
                }
            }
        }

        private void ProcessQueue(StoredKeyFrame keyFrame, Queue<TelreRexImageBlock> queue)
        {
            if (!_isSubstream.HasValue || keyFrame is null)
            {
                return;
            }

            // A delta belongs to this key when its KeyFrameIndex is one greater. With a key at 5,
            // queued 4s are discarded, 6s are emitted, and a 7 stops the loop and stays queued.
            int index = keyFrame.Image.KeyFrameIndex + 1;
            bool hasFrame = queue.Any(i => i.KeyFrameIndex == index);
            if (!keyFrame.Processed && hasFrame)
            {
                ImageMuxed?.Invoke(this, keyFrame.Image);
                keyFrame.Processed = true;
            }

            while (queue.Count > 0)
            {
                var nextFrame = queue.Peek();
                if (nextFrame.KeyFrameIndex < index)
                {
                    queue.Dequeue();
                }
                else if (nextFrame.KeyFrameIndex == index)
                {
                    queue.Dequeue();
                    // The first matching delta fixes whether this key accepts IsSingleDelta frames
                    // or the other kind. Later frames of the other kind are dequeued but not
                    // emitted.
                    if (!keyFrame.FromDeltaConnection.HasValue)
                    {
                        keyFrame.FromDeltaConnection = nextFrame.IsSingleDelta;
                    }

                    if (nextFrame.IsSingleDelta == keyFrame.FromDeltaConnection)
                    {
                        ImageMuxed?.Invoke(this, nextFrame);
                    }
                }
                else
                {
                    break;
                }
            }
        }

        private class StoredKeyFrame
        {
            public TelreRexImageBlock Image { get; }
            public bool Processed { get; set; }
            public bool? FromDeltaConnection { get; set; }

            public StoredKeyFrame(TelreRexImageBlock image)
            {
                Image = image;
            }
        }
    }
}
