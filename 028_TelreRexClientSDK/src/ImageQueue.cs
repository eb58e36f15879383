namespace TelreRex.Client.SDK;

/// <summary>
/// The frames of a live stream waiting to be shown, oldest first. Until the first key frame since
/// the start (or Clear) came, other frames are refused: they can't be decoded without it.
/// </summary>
public abstract class ImageQueue<T> where T : class
{
    private readonly object _sync = new();
    private readonly Queue<T> _images = new();
    private bool _hasKeyFrame;

    protected abstract DateTime Timestamp(T image);

    protected abstract bool IsKeyFrame(T image);

    protected abstract int GetKeyIndex(T image);

    public int Count
    {
        get
        {
            lock (_sync)
                return _images.Count;
        }
    }

    /// <summary>
    /// The blocks of frames queued: frames of one key index make one block.
    /// </summary>
    public int PacketsCount
    {
        get
        {
            lock (_sync)
                return _images.Select(GetKeyIndex).Distinct().Count();
        }
    }

    /// <summary>
    /// How far the newest queued frame is ahead of the oldest one.
    /// </summary>
    public TimeSpan TimeDifference
    {
        get
        {
            lock (_sync)
                return _images.Count == 0 ? TimeSpan.Zero : Timestamp(_images.Last()) - Timestamp(_images.Peek());
        }
    }

    public bool TryAdd(T image)
    {
        lock (_sync)
        {
            _hasKeyFrame |= IsKeyFrame(image);
            if (!_hasKeyFrame)
                return false;

            _images.Enqueue(image);
            return true;
        }
    }

    public bool TryTake(out T image)
    {
        lock (_sync)
        {
            return _images.TryDequeue(out image);
        }
    }

    public void Clear()
    {
        lock (_sync)
        {
            _images.Clear();
            _hasKeyFrame = false;
        }
    }
}
