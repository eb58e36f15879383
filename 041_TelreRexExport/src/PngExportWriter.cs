/*
 * Turns video and analytics messages into PNG-encoded pictures and writes them to disk in matched
 * pairs. Video payloads go through a StreamDecoder and analytics payloads through a
 * StreamDepthDecoder. Each decoded picture lands in an RGB24 buffer, is PNG-encoded by an encoder
 * cached per size and format, and is queued. SyncItemsQueue releases a pair only when a video
 * picture and an analytics picture carry the same key-frame and delta indices, and it drops
 * unmatched heads. Callers push messages, call TrySaveFrames after each one, and finish with
 * Close, which flushes the queues and releases the decoders and encoders.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TelreRex.Codec;
using TelreRex.Codec.Utils;

namespace TelreRex.Export;

/// <summary>
/// Two FIFO queues that are dequeued only in pairs, chosen by comparing their heads.
/// </summary>
internal class SyncItemsQueue<T1, T2> where T1 : class where T2 : class
{
    public int Count => _queue1.Count + _queue2.Count;

    private readonly Queue<T1> _queue1 = new();
    private readonly Queue<T2> _queue2 = new();

    public void Enqueue(T1 item)
    {
        _queue1.Enqueue(item);
    }

    public void Enqueue(T2 item)
    {
        _queue2.Enqueue(item);
    }

    /// <summary>
    /// Requires both queues to be non-empty. The predicate compares the heads: a negative result
    /// drops the first queue's head, a positive result drops the second's, and zero dequeues and
    /// returns both. This repeats by recursion until a match is found or one queue runs dry.
    /// Dropped items are discarded, not returned.
    /// </summary>
    public bool TryDequeue(out T1 item1, out T2 item2,
        Func<T1, T2, int> predicate, bool forceDrop = false)
    {
        item1 = default;
        item2 = default;
        if (_queue2.Count == 0 || _queue1.Count == 0)
        {
            if (!forceDrop)
                return false;

            // With forceDrop, a lone non-empty queue is emptied, since its items can never be
            // paired; when both queues are empty nothing happens.
            if (_queue1.Count == 0 && _queue2.Count != 0)
            {
                Clear(_queue2);
            }
            else if (_queue2.Count == 0 && _queue1.Count != 0)
            {
                Clear(_queue1);
            }

            return false;
        }

        item1 = _queue1.Peek();
        item2 = _queue2.Peek();

        var result = predicate(item1, item2);
        if (result < 0)
        {
            _queue1.Dequeue();
            return TryDequeue(out item1, out item2, predicate);
        }

        if (result > 0)
        {
            _queue2.Dequeue();
            return TryDequeue(out item1, out item2, predicate);
        }

        item1 = _queue1.Dequeue();
        item2 = _queue2.Dequeue();

        return true;
    }

    /// <summary>
    /// Discards everything left in both queues.
    /// </summary>
    internal void DropAll()
    {
        while (_queue1.Count > 0)
            _queue1.Dequeue();
        while (_queue2.Count > 0)
            _queue2.Dequeue();
    }

    static void Clear<T>(Queue<T> queue)
    {
        while (queue.Count > 0)
        {
            queue.Dequeue();
        }
    }
}

internal class PngExportWriter : IDisposable
{
    private readonly string _directoryNameExport;

    private StreamDecoder _streamDecoder;
    private StreamDepthDecoder _depthDecoder;
    /// <summary>
    /// The sequence number written into each file name; it counts the saved pairs.
    /// </summary>
    private int _indexFrame = 0;

    /// <summary>
    /// Holds one encoder per distinct width, height and pixel format, kept until Close.
    /// </summary>
    private readonly List<PngEncoder> _pngEncoders = new();
    private readonly SyncItemsQueue<VideoPngFrame, AnalyticsPngFrame>
        _framesBuffer = new();

    public PngExportWriter(string directoryNameExport)
    {
        _directoryNameExport = directoryNameExport;
    }

    public void Dispose()
    {
        Close();
    }

    public void Close()
    {
        // Flushes with forced drops while at least two pictures remain, since a pair needs two. A
        // forced call that finds one queue empty clears the other, so the loop ends. A single
        // leftover picture is then discarded by DropAll.
        while (_framesBuffer.Count > 1)
        {
            TrySaveFrames(true);
        }
        _framesBuffer.DropAll();

        // Decoders and encoders are released only after the queues are emptied. The queued frames
        // hold their own copies of the PNG bytes.
        _streamDecoder?.Dispose();
        _depthDecoder?.Dispose();
        foreach (var encoder in _pngEncoders)
        {
            encoder?.Dispose();
        }
    }

    private void InitializeDecoder(CodecType codec, IntPtr parameters)
    {
        // The decoder is kept across messages and rebuilt only when the codec changes.
        if (_streamDecoder != null && _streamDecoder.CodecType != codec)
        {
            _streamDecoder.Dispose();
            _streamDecoder = null;
        }

        if (_streamDecoder == null)
        {
            _streamDecoder = new StreamDecoder(codec, parameters);
        }
    }

    private void InitializeEncoder(int width, int height, PixelFormat format)
    {
        // Creates an encoder only for a size and format not seen before, so repeated resolutions
        // reuse one encoder.
        var any = _pngEncoders.Any(x =>
            x.Width == width && x.Height == height && x.Format == format);
        if (any)
            return;
        var pngEncoder = new PngEncoder();
        pngEncoder.Initialize(width, height, format);
        _pngEncoders.Add(pngEncoder);
    }

    public bool Decode(IMessageData data)
    {
        // Only ExportMessageDataHandle payloads can be decoded. Any other IMessageData gives
        // false, and the message yields no picture.
        return data is ExportMessageDataHandle handle &&
               StreamDecoderEx.Decode(_streamDecoder, handle.DangerousGetHandle(),
                   handle.Size);
    }

    internal void PushVideo(IExportVideoMessage video)
    {
        InitializeDecoder(video.CodecType, IntPtr.Zero);

        if (!Decode(video.Data))
        {
            return;
        }

        DecodedImageRgb24 currenFrame = null;
        // The callback receives the picture size, allocates an RGB24 buffer for it and returns a
        // description that points at that buffer, so the decoder writes its picture into memory
        // this method then owns.
        StreamDecoderEx.GrabSource(_streamDecoder, (width, height) =>
        {
            currenFrame = new DecodedImageRgb24(width, height);
            return new DecodedFrame
            {
                Width = currenFrame.Width,
                Height = currenFrame.Height,
                Stride0 = currenFrame.Stride,
                PixelFormat = currenFrame.PixelFormat,
                Data0 = currenFrame.Data
            };
        }, GrabOptions.MassageDecoder);

        var encoder = GetEncoderByFrame(currenFrame);
        // If the encoder rejects the picture, no frame is queued for this message.
        if (!encoder.Push(currenFrame.Data, currenFrame.Size))
        {
            return;
        }

        encoder.Pop(out var packet);
        // The raw picture is freed once it is encoded, because the queued frame copies the PNG
        // bytes.
        currenFrame.Dispose();

        // The decoder hands each picture back for its own packet, so it keeps the message's indices.
        _framesBuffer.Enqueue(new VideoPngFrame(packet.data, packet.size)
        {
            KeyFrameIndex = video.KeyFrameIdx,
            DeltaFrameIndex = video.DeltaFrameIndex,
            Timestamp = video.Timestamp
        });
    }

    private PngEncoder GetEncoderByFrame(DecodedImageRgb24 frame)
    {
        InitializeEncoder(frame.Width, frame.Height, frame.PixelFormat);
        return _pngEncoders.First(x =>
            x.Width == frame.Width && x.Height == frame.Height &&
            x.Format == frame.PixelFormat);
    }

    public unsafe void PushVideoAnalytics(IExportVideoAnalyticsMessage analytics)
    {
        // Created from the first analytics message's codec and reused for every later message.
        _depthDecoder ??= new StreamDepthDecoder(analytics.CodecType);
        if (analytics.Data is ExportMessageDataHandle handle)
        {
            var buffer = handle.DangerousGetHandle();
            // The payload goes through RbspConversion.Decode and is then cut at each occurrence of
            // DepthFrameData.InternalUuid. Each piece is decoded as a separate depth picture.
            var rbsp = RbspConversion.Decode(
                new ReadOnlySpan<byte>(buffer.ToPointer(), handle.Size));

            var frames = SplitFrames(rbsp, DepthFrameData.InternalUuid);

            // Pictures within one message get consecutive delta indices, starting at the message's
            // own. A message with DeltaFrameIndex 4 and three decodable pieces yields 4, 5 and 6.
            // A piece that fails to decode does not use up an index.
            var currentIndex = analytics.DeltaFrameIndex;
            foreach (var frame in frames)
            {
                if (_depthDecoder.Decode(frame, 0, frame.Length))
                {
                    DecodedImageRgb24 currentFrame = null;
                    StreamDecoderEx.GrabSource(_depthDecoder, (width, height) =>
                    {
                        currentFrame = new DecodedImageRgb24(width, height);
                        return new DecodedFrame
                        {
                            Width = currentFrame.Width,
                            Height = currentFrame.Height,
                            Stride0 = currentFrame.Stride,
                            PixelFormat = currentFrame.PixelFormat,
                            Data0 = currentFrame.Data
                        };
                    });

                    // The depth decoder's picture is BGR24: red and blue change places.
                    var pixels = new Span<byte>(currentFrame.Data.ToPointer(), currentFrame.Size);
                    for (var i = 0; i < pixels.Length; i += 3)
                        (pixels[i], pixels[i + 2]) = (pixels[i + 2], pixels[i]);

                    var encoder = GetEncoderByFrame(currentFrame);
                    if (!encoder.Push(currentFrame.Data, currentFrame.Size))
                    {
                        // A rejected picture ends the whole message, and its later pieces are not
                        // processed.
                        return;
                    }

                    encoder.Pop(out var packet);

                    currentFrame.Dispose();

                    _framesBuffer.Enqueue(
                        new AnalyticsPngFrame(packet.data, packet.size)
                        {
                            KeyFrameIndex = analytics.KeyFrameIdx,
                            DeltaFrameIndex = currentIndex++
                        });
                }
            }
        }
    }

    public void TrySaveFrames(bool forceDrop = false)
    {
        // Saves at most one pair per call, and only when the queue heads can be matched.
        if (_framesBuffer.TryDequeue(out var image, out var depth,
                (videFrame, depthFrame) =>
                {
                    // Orders by key-frame index, then by delta index. Example: a video head of (5,
                    // 2) against analytics heads of (5, 0), (5, 1) and (5, 2): the first two
                    // compare as positive and are dropped, and the third compares as 0 and is
                    // paired.
                    if (videFrame.KeyFrameIndex > depthFrame.KeyFrameIndex)
                    {
                        return 1;
                    }

                    if (videFrame.KeyFrameIndex < depthFrame.KeyFrameIndex)
                    {
                        return -1;
                    }

                    if (videFrame.DeltaFrameIndex > depthFrame.DeltaFrameIndex)
                    {
                        return 1;
                    }

                    if (videFrame.DeltaFrameIndex < depthFrame.DeltaFrameIndex)
                    {
                        return -1;
                    }

                    return 0;
                }, forceDrop))
        {
            // Both frames free their native memory when this block ends.
            using var imageHandle = image as IDisposable;
            using var depthHandle = depth as IDisposable;
            // The name is the six-digit pair number followed by the video timestamp as
            // yyyyMMdd_HHmmss_fff, for example 000007_ followed by that timestamp. The analytics
            // picture gets the same name with a d suffix.
            var fileName = $"{_indexFrame++:D6}_{image.Timestamp:yyyyMMdd_HHmmss_fff}";
            SaveFrameAsPng(image, fileName);
            SaveFrameAsPng(depth, fileName, "d");
        }
    }

    private unsafe void SaveFrameAsPng(PngFrame frame, string fileName,
        string postfix = "")
    {
        // FileMode.Create overwrites any file with the same name.
        using var fileStream = new FileStream(Path.Combine(_directoryNameExport,
            fileName + postfix + ".png"), FileMode.Create);

        // Writes the stored PNG bytes as they are; no encoding happens here.
        var bytes = new ReadOnlySpan<byte>(frame.Data.ToPointer(), frame.Size);

        fileStream.Write(bytes);
        fileStream.Close();
    }

    /// <summary>
    /// Cuts the buffer into pieces that each start at an occurrence of the pattern and run to the
    /// next occurrence or to the end. Bytes before the first occurrence are dropped, and a buffer
    /// with no occurrence gives an empty list. Example: 100 bytes with a 16-byte pattern at 10 and
    /// 60 give pieces of 50 and 40 bytes.
    /// </summary>
    static IEnumerable<byte[]> SplitFrames(byte[] buffer, byte[] pattern)
    {
        IList<byte[]> result = new List<byte[]>();
        var index = Utils.ByteUtils.FindIndex(buffer, 0, pattern);
        while (index >= 0)
        {
            // The next search starts after the current pattern, so the same occurrence is not
            // found again.
            var nextIndex = Utils.ByteUtils.FindIndex(buffer, index + pattern.Length,
                pattern);

            var length = (nextIndex == -1 ? buffer.Length : nextIndex) - index;

            result.Add(new ReadOnlySpan<byte>(buffer, index, length).ToArray());

            index = nextIndex;
        }

        return result;
    }
}
