using System.Collections;

namespace TelreRex;

/// <summary>
/// Values that the server keeps under numbered keys ("name.[0]", "name.[1]", ...). An index not
/// yet received reads as the default value; setting one grows the list.
/// </summary>
public class ArrayProperties<T> : NotifyObject, IReadOnlyList<T>
{
	private readonly T _defaultValue;
	private readonly List<T> _items = new();

	public ArrayProperties(T defaultValue)
	{
		_defaultValue = defaultValue;
	}

	[ServerSetting("[]")]
	public T this[int index]
	{
		get
		{
			lock (_items)
				return index >= 0 && index < _items.Count ? _items[index] : _defaultValue;
		}
		internal set
		{
			lock (_items)
			{
				while (_items.Count <= index)
					_items.Add(_defaultValue);
				if (EqualityComparer<T>.Default.Equals(_items[index], value))
					return;
				_items[index] = value;
			}

			OnPropertyChanged($"[{index}]");
		}
	}

	public int Count
	{
		get
		{
			lock (_items)
				return _items.Count;
		}
	}

	public IEnumerator<T> GetEnumerator()
	{
		lock (_items)
			return _items.ToList().GetEnumerator();
	}

	IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
