/*
 * Collects disposables in a List, keeping order and duplicates, and disposes them together.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace TelreRex.Analytics.Core
{
	public class CompositeDisposable : ICollection<IDisposable>, IDisposable
	{
		private readonly List<IDisposable> _disposables = new List<IDisposable>();

		public int Count => _disposables.Count;

		/// <summary>
		/// Never assigned, so always false.
		/// </summary>
		public bool IsReadOnly { get; }

		public void Add(IDisposable disposable)
		{
			_disposables.Add(disposable);
		}

		public void AddRange(IEnumerable<IDisposable> disposables)
		{
			_disposables.AddRange(disposables);
		}

		public void Clear()
		{
			_disposables.Clear();
		}

		public bool Contains(IDisposable item)
		{
			return _disposables.Contains(item);
		}

		public void CopyTo(IDisposable[] array, int arrayIndex)
		{
			_disposables.CopyTo(array, arrayIndex);
		}

		public bool Remove(IDisposable item)
		{
			return _disposables.Remove(item);
		}

		public IEnumerator<IDisposable> GetEnumerator()
		{
			return _disposables.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public void Dispose()
		{
			// Disposes in insertion order and skips nulls; the list is not cleared, so a second
			// Dispose disposes each item again, and an exception from one item leaves the later
			// ones undisposed.
			foreach (var disposable in _disposables)
				disposable?.Dispose();
		}
	}
}
