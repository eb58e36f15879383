/*
 * Holds a chosen temperature unit and renders temperature values as text in it, with a
 * degree-style suffix. Only the unit is serialized, and it has a private setter. Its label is
 * derived by one lookup in the constructor and again after deserialization. Equality and hashing
 * compare the unit only.
 */
using System;
using System.Runtime.Serialization;
using JetBrains.Annotations;
using TelreRex.Client.SDK;
using TelreRex.UICommon;

namespace TelreRex.Client
{
	[UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
	[DataContract(Name = nameof(TemperatureMeasurement), Namespace = "")]
	public class TemperatureMeasurement : NotifyObject, IEquatable<TemperatureMeasurement>
	{
		#region Properties

		/// <summary>
		/// Получить единицу измерения температуры в виде перечислимого типа.
		/// </summary>
		[DataMember]
		public TemperatureUnit Unit { get; private set; }

		/// <summary>
		/// Получить единицу измерения температуры в виде строки.
		/// </summary>
		[IgnoreDataMember]
		public string UnitName { get; private set; }

		#endregion // Properties

		#region ctor

		/// <summary>
		/// Degrees Celsius, the unit the settings offer.
		/// </summary>
		public TemperatureMeasurement() : this(TemperatureUnit.Celsius)
		{
		}

		public TemperatureMeasurement(TemperatureUnit unit)
		{
			Unit = unit;
			UnitName = GetName(Unit);
		}

		#endregion // ctor

		#region Methods

		/// <summary>
		/// Covers eight scales, each given a degree sign and a short letter code. Any other value
		/// throws ArgumentOutOfRangeException, both in construction and in loading.
		/// </summary>
		private static string GetName(TemperatureUnit unit)
		{
			switch (unit)
			{
				case TemperatureUnit.Celsius:
					return "°C";

				case TemperatureUnit.Fahrenheit:
					return "°F";

				case TemperatureUnit.Kelvin:
					return "°K";

				case TemperatureUnit.Reaumur:
					return "°Re";

				case TemperatureUnit.Rankine:
					return "°Ra";

				case TemperatureUnit.Delisle:
					return "°D";

				case TemperatureUnit.Newton:
					return "°N";

				case TemperatureUnit.Romer:
					return "°Ro";

				default:
					throw new ArgumentOutOfRangeException(nameof(unit), unit, null);
			}
		}

		/// <summary>
		/// Сформировать строку из температуреы с учетом единицы измерения.
		/// </summary>
		/// <param name="temperature">Значение температуры.</param>
		/// <param name="formatProvider">Провайдер формата.</param>
		/// <returns>Строка.</returns>
		public string Format(Temperature temperature, IFormatProvider formatProvider)
		{
			// Unlike the speed text, there is no space before the label. A converted value of
			// 21.46 prints as "21.5°C" under the invariant culture, or as "21,5°C" where the
			// provider uses a comma.
			var v = temperature.Convert(Unit);
			return string.Format(formatProvider, "{0:F1}{1}", v, UnitName);
		}

		/// <summary>
		/// Restores UnitName, which a data-contract serializer leaves null because it does not call
		/// the constructor.
		/// </summary>
		[OnDeserialized]
		private void OnDeserialized(StreamingContext streamingContext)
		{
			UnitName = GetName(Unit);
		}

		#endregion // Methods

		#region IEquatable Members

		public bool Equals(TemperatureMeasurement other)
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

			// Requires the exact same runtime type, so a subclass instance never compares equal to
			// an instance of this class.
			if (obj.GetType() != this.GetType())
				return false;

			return Equals((TemperatureMeasurement)obj);
		}

		public override int GetHashCode()
		{
			return Unit.GetHashCode();
		}

		#endregion // IEquatable Members
	}
}
