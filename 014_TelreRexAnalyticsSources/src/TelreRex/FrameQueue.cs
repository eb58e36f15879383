namespace TelreRex.Analytics.Sources.TelreRex;

/// <summary>
/// A first-in, first-out queue of frames (SyncImageQueue's main and metadata queues), which tells
/// how far a new frame runs ahead of the oldest one still queued.
/// </summary>
public class FrameQueue<T> where T : IFrameQueueItem
{
    private readonly Queue<T> _items = new();

    public int Count => _items.Count;

    public void Enqueue(T item) => _items.Enqueue(item);

    public T Dequeue() => _items.Dequeue();

    public T Peek() => _items.Peek();

    public bool IsKey(T item) => item.IsKeyFrame;

    /// <summary>
    /// The item's time less that of the queue's head: the lag that the queue holds once the item
    /// joins it; zero when the queue is empty.
    /// </summary>
    public TimeSpan GetTimeDifference(T item) =>
        _items.Count == 0 ? TimeSpan.Zero : item.Timestamp - _items.Peek().Timestamp;
}
