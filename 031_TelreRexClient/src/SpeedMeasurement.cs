/*
 * Holds a chosen speed unit and turns speed values into text in that unit, with a short Russian
 * unit label. The unit is the only serialized member and has a private setter. The label is
 * rebuilt from it by one lookup, both in the constructor and after deserialization, so the two
 * stay in step. Two instances are equal when their units match, and the hash uses the unit as
 * well.
 */
using System;
using JetBrains.Annotations;
using TelreRex.Client.SDK;
using TelreRex.UICommon;
using System.Runtime.Serialization;

namespace TelreRex.Client
{
	[UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
	[DataContract(Name = nameof(SpeedMeasurement), Namespace = "")]
	public class SpeedMeasurement : NotifyObject, IEquatable<SpeedMeasurement>
	{
		#region Properties

		/// <summary>
		/// Получить обозначение единицы измерения скорости в виде перечислимого типа.
		/// </summary>
		[DataMember]
		public SpeedUnit Unit { get; private set; }

		/// <summary>
		/// Получить обозначение единицы измерения скорости в виде строки.
		/// </summary>
		[IgnoreDataMember]
		public string UnitName { get; private set; }

		#endregion // Properties

		#region ctor

		/// <summary>
		/// Kilometres per hour, the first unit the settings offer.
		/// </summary>
		public SpeedMeasurement() : this(SpeedUnit.KilometersPerHour)
		{
		}

		public SpeedMeasurement(SpeedUnit unit)
		{
			Unit = unit;
			UnitName = GetName(Unit);
		}

		#endregion // ctor

		#region Methods

		/// <summary>
		/// Every unit in the switch gets a label; an unlisted value throws, which makes both
		/// construction and loading fail for it.
		/// </summary>
		private static string GetName(SpeedUnit unit)
		{
			switch (unit)
			{
				case SpeedUnit.MetersPerSecond:
					return "м/с";

				case SpeedUnit.KilometersPerHour:
					return "км/ч";

				case SpeedUnit.FeetPerSecond:
					return "фут/с";

				case SpeedUnit.MilesPerHour:
					return "миль/ч";

				case SpeedUnit.Knots:
					return "узлов";

				case SpeedUnit.Machs:
					return "маха";

				default:
					throw new ArgumentOutOfRangeException(nameof(unit), unit, null);
			}
		}

		/// <summary>
		/// Сформировать строку из скорости с учетом единицы измерения.
		/// </summary>
		/// <param name="speed">Значение скорости.</param>
		/// <param name="formatProvider">Провайдер формата.</param>
		/// <returns>Строка.</returns>
		public string Format(Speed speed, IFormatProvider formatProvider)
		{
			// Converts to the held unit, then prints one decimal place, a space and the label: a
			// converted value of 12.345 under the invariant culture gives "12.3 км/ч". The
			// provider decides the decimal separator.
			var v = speed.Convert(Unit);
			return string.Format(formatProvider, "{0:F1} {1}", v, UnitName);
		}

		/// <summary>
		/// Needed because a data-contract serializer skips constructors, which would leave UnitName
		/// null until this runs.
		/// </summary>
		[OnDeserialized]
		private void OnDeserialized(StreamingContext streamingContext)
		{
			UnitName = GetName(Unit);
		}

		#endregion // Methods

		#region IEquatable Members

		public bool Equals(SpeedMeasurement other)
		{
			if (ReferenceEquals(null, other))
				return false;

			if (ReferenceEquals(this, other))
				return true;

			return Unit == other.Unit;
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj))
				return false;

			if (ReferenceEquals(this, obj))
				return true;

			if (obj.GetType() != this.GetType())
				return false;

			return Equals((SpeedMeasurement)obj);
		}

		/// <summary>
		/// Hashes only Unit, so it stays consistent with Equals.
		/// </summary>
		public override int GetHashCode()
		{
			return Unit.GetHashCode();
		}

		#endregion // IEquatable Members
	}
}
