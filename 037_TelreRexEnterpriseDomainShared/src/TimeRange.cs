using System.Text;

namespace TelreRex.Enterprise.Domain.Shared
{
    /// <summary>
    /// Временной диапазон
    /// </summary>
    public readonly struct TimeRange : IComposable<TimeRange>, IComparable<TimeRange>, IEquatable<TimeRange>
    {
        /// <summary>
        /// Начало
        /// </summary>
        public DateTime Start { get; init; }

        /// <summary>
        /// Конец
        /// </summary>
        public DateTime End { get; init; }

        /// <summary>
        /// No validation. Start after End is allowed and is reported by IsEmpty.
        /// </summary>
        public TimeRange(DateTime Start, DateTime End)
        {
            this.Start = Start;
            this.End = End;
        }

        /// <summary>
        /// Диапазон, охватывающий весь день
        /// </summary>
        /// <param name="day">Дата</param>
        /// <returns>Диапазон</returns>
        public static TimeRange AllDay(DateTime day)
        {
            // Date drops the time of day but keeps the Kind of the argument.
            DateTime start = day.Date;
            // The end is 23:59:59 with no fraction, so a moment such as 23:59:59.5 of that day
            // falls outside Contains.
            DateTime end = start.Add(new TimeSpan(23, 59, 59));
            return new(start, end);
        }

        /// <summary>
        /// Проверить, что диапазон является пустым
        /// </summary>
        /// <returns>Условие, что диапазон является пустым (<see langword="true"/>) или <see langword="false"/></returns>
        public bool IsEmpty()
            => Start >= End;

        /// <summary>
        /// Проверить, что момент времени находится внутри диапазона
        /// </summary>
        /// <param name="time">Момент времени</param>
        /// <returns>Условие, что момент времени находится внутри диапазона (<see langword="true"/>) или <see langword="false"/></returns>
        public bool Contains(DateTime time)
            => time >= Start && time <= End;

        /// <summary>
        /// Проверить, что диапазон полностью входит в диапазон
        /// </summary>
        /// <param name="other">Диапазон</param>
        /// <returns>Условие, что заданный диапазон полностью входит в диапазон (<see langword="true"/>) или <see langword="false"/></returns>
        public bool Contains(TimeRange other)
            => other.Start >= Start && other.End <= End;

        /// <summary>
        /// Проверить, что диапазон пересекается с заданным диапазоном
        /// </summary>
        /// <param name="other">Диапазон</param>
        /// <returns>Условие, что заданный диапазон пересекается с диапазоном (<see langword="true"/>) или <see langword="false"/></returns>
        public bool Intersect(TimeRange other)
            => Contains(other.Start) || Contains(other.End) || other.Contains(Start) || other.Contains(End);

        /// <summary>
        /// Ranges compose only when they intersect. Bounds are inclusive, so ranges that just touch
        /// count.
        /// </summary>
        public bool CanComposeWith(TimeRange other)
            => Intersect(other);

        public bool TryComposeWith(TimeRange other, out TimeRange composition)
        {
            static DateTime Max(DateTime x, DateTime y) => x > y ? x : y;
            static DateTime Min(DateTime x, DateTime y) => x < y ? x : y;

            // [10:00, 11:00] and [11:00, 12:00] compose; [10:00, 11:00] and [11:01, 12:00] do not.
            if (!Intersect(other))
            {
                // Both bounds become DateTime.MinValue; callers must check the return value.
                composition = default;
                return false;
            }

            // The result is the covering span, not the overlap: [10:00, 11:30] with [11:00, 12:00]
            // gives [10:00, 12:00].
            DateTime start = Min(Start, other.Start);
            DateTime end = Max(End, other.End);
            composition = new(start, end);
            return true;
        }

        /// <summary>
        /// Orders by Start, then by End for equal starts.
        /// </summary>
        public int CompareTo(TimeRange other)
        {
            int startCompare = Start.CompareTo(other.Start);
            return startCompare != 0 ? startCompare : End.CompareTo(other.End);
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            StringBuilder builder = new();
            builder.Append(nameof(TimeRange));
            builder.Append(" { ");
            if (PrintMembers(builder))
                builder.Append(' ');
            builder.Append('}');
            return builder.ToString();
        }

        private bool PrintMembers(StringBuilder builder)
        {
            builder.Append("Start = ");
            builder.Append(Start);
            builder.Append(", End = ");
            builder.Append(End);
            return true;
        }

        public static bool operator !=(TimeRange left, TimeRange right) => !(left == right);

        public static bool operator ==(TimeRange left, TimeRange right) => left.Equals(right);

        /// <summary>
        /// Hashes the same two fields Equals compares, so equal ranges hash alike.
        /// </summary>
        public override int GetHashCode() => (EqualityComparer<DateTime>.Default.GetHashCode(Start) * -1521134295) + EqualityComparer<DateTime>.Default.GetHashCode(End);

        /// <inheritdoc/>
        public override bool Equals(object? obj) => obj is TimeRange other && Equals(other);

        /// <summary>
        /// DateTime equality compares ticks only, so ranges that differ only in Kind are equal.
        /// </summary>
        public bool Equals(TimeRange other)
            => EqualityComparer<DateTime>.Default.Equals(Start, other.Start) && EqualityComparer<DateTime>.Default.Equals(End, other.End);

        public void Deconstruct(out DateTime Start, out DateTime End)
        {
            Start = this.Start;
            End = this.End;
        }
    }
}
