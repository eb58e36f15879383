using System;

namespace TelreRex.Archive
{
	/// <summary>
	///     Представляет интервал времени.
	/// </summary>
	public struct TimeRange : IEquatable<TimeRange>
	{
		/// <returns>
		///     Начало интервала времени.
		/// </returns>
		public DateTime Start { get; }

		/// <returns>
		///     Конец интервала времени.
		/// </returns>
		public DateTime End { get; }

		/// <summary>
		///     Конструктор, создающий экземпляр класса с начальным и конечным
		///     интервалом времени.
		/// </summary>
		/// <param name="start">
		///     Начальный отрезок времени.
		/// </param>
		/// <param name="end">
		///     Конечный отрезок времени.
		/// </param>
		public TimeRange(DateTime start, DateTime end)
		{
			// The order of start and end is not checked. Either bound may come first.
			Start = start;
			End = end;
		}

		public bool Equals(TimeRange other)
		{
			if (!Start.Equals(other.Start))
			{
				return false;
			}

			// Two ranges are equal only if both bounds are equal. DateTime.Equals compares ticks,
			// so the Kind of each value is ignored.
			return End.Equals(other.End);
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}

			return obj is TimeRange && Equals((TimeRange)obj);
		}

		/// <summary>
		/// The start hash is multiplied by 397 before the xor, so swapping start and end usually
		/// gives a different hash.
		/// </summary>
		public override int GetHashCode() => Start.GetHashCode() * 397 ^ End.GetHashCode();

		/// <summary>
		/// The client's ranges (TelreRex.Enterprise.Domain.Shared) ask the archive for the same span.
		/// </summary>
		public static implicit operator TimeRange(Enterprise.Domain.Shared.TimeRange range) => new(range.Start, range.End);
	}
}
