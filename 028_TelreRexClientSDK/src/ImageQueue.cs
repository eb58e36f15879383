namespace TelreRex.Client.SDK;

/// <summary>
/// The frames of a live stream waiting to be shown, oldest first. A delta frame is taken only
/// after the key frame of its block (same key index): one that comes without it, at the start or
/// after a loss, cannot be decoded and is dropped.
/// </summary>
public abstract class ImageQueue<TImage>
{
    private readonly Queue<TImage> _images = new();
    private int? _lastKeyIndex;
    private int _keyFramesCount;
    private DateTime _lastTimestamp;

    protected abstract DateTime Timestamp(TImage image);

    protected abstract bool IsKeyFrame(TImage image);

    protected abstract int GetKeyIndex(TImage image);

    public int Count
    {
        get
        {
            lock (_images)
                return _images.Count;
        }
    }

    /// <summary>
    /// The blocks in the queue: a key frame with the delta frames after it.
    /// </summary>
    public int PacketsCount
    {
        get
        {
            lock (_images)
                return _keyFramesCount;
        }
    }

    /// <summary>
    /// How much later the newest frame is than the oldest; zero with fewer than two.
    /// </summary>
    public TimeSpan TimeDifference
    {
        get
        {
            lock (_images)
                return _images.Count < 2 ? TimeSpan.Zero : _lastTimestamp - Timestamp(_images.Peek());
        }
    }

    public bool TryAdd(TImage image)
    {
        lock (_images)
        {
            if (IsKeyFrame(image))
            {
                _lastKeyIndex = GetKeyIndex(image);
                _keyFramesCount++;
            }
            else if (_lastKeyIndex != GetKeyIndex(image))
            {
                return false;
            }

            _images.Enqueue(image);
            _lastTimestamp = Timestamp(image);
            return true;
        }
    }

    public bool TryTake(out TImage image)
    {
        lock (_images)
        {
            if (!_images.TryDequeue(out image))
                return false;
            if (IsKeyFrame(image))
                _keyFramesCount--;
            return true;
        }
    }

    public void Clear()
    {
        lock (_images)
        {
            _images.Clear();
            _lastKeyIndex = null;
            _keyFramesCount = 0;
        }
    }
}
