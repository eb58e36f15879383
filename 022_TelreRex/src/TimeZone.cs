using JetBrains.Annotations;

namespace TelreRex;

/// <summary>
/// One schedule period of the server's day, in one of its four slots (InternalIndex). A change of
/// the start is announced first and may be cancelled.
/// </summary>
[PublicAPI]
public class TimeZone : NotifyObject, IEquatable<TimeZone>
{
	private TimeSpan _start;
	private TimeSpan _end;

	public TimeZone(int internalIndex, TimeSpan start, TimeSpan end)
	{
		InternalIndex = internalIndex;
		_start = start;
		_end = end;
	}

	public event EventHandler<StartChangingEventArgs> StartChanging;

	public int InternalIndex { get; }

	public TimeSpan Start
	{
		get => _start;
		set
		{
			var args = new StartChangingEventArgs(value);
			StartChanging?.Invoke(this, args);
			if (!args.Cancel)
				SetProperty(ref _start, value, nameof(Start));
		}
	}

	public TimeSpan End
	{
		get => _end;
		set => SetProperty(ref _end, value, nameof(End));
	}

	public bool Equals(TimeZone other)
		=> other is not null && InternalIndex == other.InternalIndex && Start == other.Start && End == other.End;

	public override bool Equals(object obj) => Equals(obj as TimeZone);

	public override int GetHashCode() => HashCode.Combine(InternalIndex, Start, End);
}

/// <summary>
/// A period's start is about to change to NewValue; setting Cancel keeps the old start.
/// </summary>
public class StartChangingEventArgs : EventArgs
{
	public StartChangingEventArgs(TimeSpan newValue)
	{
		NewValue = newValue;
	}

	public TimeSpan NewValue { get; }

	public bool Cancel { get; set; }
}
