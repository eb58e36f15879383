/*
 * Buffers archive items between a producer and a consumer and applies backpressure by timestamp
 * span. The span runs from the last dequeued item to the newest enqueued one. Above five seconds
 * the pause callback is called, and below one second the continue callback. All state is guarded
 * by one lock, and the callbacks run only after that lock is released.
 */
using System.Diagnostics.CodeAnalysis;

namespace TelreRex.Exporter.ArchiveSource;

public class ImageArchiveQueue<T> where T : class
{
	private static readonly TimeSpan VideoBufferMin = TimeSpan.FromMilliseconds(1000);
	private static readonly TimeSpan VideoBufferMax = TimeSpan.FromMilliseconds(5000);

	private readonly Lock _syncRoot = new();
	private readonly Queue<T> _queue = new();

	private readonly Action _pause;
	private readonly Action _continue;
	private readonly Func<T, DateTime> _getTimestamp;

	/// <summary>
	/// A start time of MinValue marks that the next enqueue begins a new span.
	/// </summary>
	private DateTime _bufferEndTime = DateTime.MinValue;
	private DateTime _bufferStartTime = DateTime.MinValue;
	private TimeSpan _bufferDuration = TimeSpan.Zero;

	private DateTime _lastTimeFrame = DateTime.MinValue;
	private TimeSpan TimeDifference { set; get; }

	private enum FlowCommand
	{
		None,
		Pause,
		Continue
	}

	/// <param name="getTimestamp">Getting timestamp</param>
	/// <param name="pause">Pause deliver frame</param>
	/// <param name="continue">Continue deliver frame</param>
	public ImageArchiveQueue(
		Func<T, DateTime> getTimestamp,
		Action pause,
		Action @continue)
	{
		_getTimestamp = getTimestamp;
		_pause = pause;
		_continue = @continue;
	}
	
	private TimeSpan GetTimeDifference(T item)
	{
		if (_queue.Count <= 0)
			return TimeSpan.Zero;

		return _getTimestamp.Invoke(item) - _lastTimeFrame;
	}
	
	public void Enqueue(T item)
	{
		FlowCommand command;

		using (_syncRoot.EnterScope())
		{
			_bufferEndTime = _getTimestamp.Invoke(item);

			if (_bufferStartTime == DateTime.MinValue)
			{
				_bufferStartTime = _bufferEndTime;
				_bufferDuration = TimeSpan.Zero;
			}
			else
			{
				// For example, a start of 10:00:00 and an item at 10:00:06 give a six-second span,
				// which is above five, so the result is Pause.
				_bufferDuration = BufferDuration();
			}
			
			TimeDifference = GetTimeDifference(item);
			_queue.Enqueue(item);
			_lastTimeFrame = _getTimestamp.Invoke(item);

			// The decision is recomputed on every call. While the span stays beyond a threshold,
			// pause or continue is invoked again on each enqueue and dequeue. Between one and five
			// seconds nothing is called.
			command = DecideFlowThreadUnsafe();
		}

		Apply(command);
	}

	public bool IsEmpty
	{
		get
		{
			using var _ = _syncRoot.EnterScope();
			return _queue.Count == 0;
		}
	}

	public bool TryDequeue([NotNullWhen(true)] out T? item)
	{
		FlowCommand command;

		using (_syncRoot.EnterScope())
		{
			if (_queue.Count == 0)
			{
				item = null;
				return false;
			}

			item = _queue.Dequeue();

			_bufferStartTime = _getTimestamp.Invoke(item);
			_bufferDuration = BufferDuration();

			// When the dequeued item's timestamp reaches or passes the newest one, the span is
			// zero. The start is then reset so the next enqueue begins a fresh span.
			if (_bufferDuration == TimeSpan.Zero)
				_bufferStartTime = DateTime.MinValue;
			
			command = DecideFlowThreadUnsafe();
		}

		Apply(command);
		return true;
	}

	private TimeSpan BufferDuration()
	{
		var difference = _bufferEndTime - _bufferStartTime;
		return difference > TimeSpan.Zero ? difference : TimeSpan.Zero;
	}

	private bool IsPauseThreshold => _bufferDuration > VideoBufferMax;

	private bool IsContinueThreshold => _bufferDuration < VideoBufferMin;

	private FlowCommand DecideFlowThreadUnsafe()
	{
		if (IsPauseThreshold)
			return FlowCommand.Pause;

		return IsContinueThreshold ? FlowCommand.Continue : FlowCommand.None;
	}

	private void Apply(FlowCommand command)
	{
		switch (command)
		{
			case FlowCommand.Pause:
				_pause();
				break;
			case FlowCommand.Continue:
				_continue();
				break;
			case FlowCommand.None:
			default:
				return;
		}
	}
	
	public void Clear()
	{
		using var _ = _syncRoot.EnterScope();
		
		_queue.Clear();
		_bufferEndTime = DateTime.MinValue;
		_bufferStartTime = DateTime.MinValue;
		_bufferDuration = TimeSpan.Zero;
		_lastTimeFrame = DateTime.MinValue;
		TimeDifference = TimeSpan.Zero;
	}
}
