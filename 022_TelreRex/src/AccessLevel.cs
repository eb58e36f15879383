using System;
using JetBrains.Annotations;

namespace TelreRex
{
	/// <summary>
	///     Структура представляет уровень доступа пользователя. Чем выше уровень
	///     доступа - тем больше прав у пользователя.
	/// </summary>
	public struct AccessLevel : IComparable<AccessLevel>, IEquatable<AccessLevel>
	{
		/// <summary>
		///     Нулевой уровень доступа. Находится за приделами минимального.
		///     Доступ на нулевом уровне подобен его отсутствию.
		/// </summary>
		public static readonly AccessLevel ZeroLevel = new AccessLevel(0);

		/// <returns>
		///     Возвращает <see langword="true" /> в случае, когда уровень доступа
		///     является максимальным (например, у доминирующего пользователя).
		///     Равносильно следующей проверке:
		///     <example>level.IsRoot = level == AccessLevel.MaxDominationLevel</example>
		/// </returns>
		public bool IsMax => _level >= maxClientDominationRightLevel;

		/// <returns>
		///     Возвращает <see langword="true" /> в случае, когда уровень доступа
		///     является минимальным.
		/// </returns>
		public bool IsMin => _level <= 1;

		/// <returns>
		///     Возвращает <see langword="true" /> в случае, когда уровень доступа
		///     равен уровню доступа пользователя Root. Если сервер доминируется в DOM, то
		///     данный метод возвращает <see langword="true" />, когда уровень доступа равен
		///     наибольшему уровню, возможному для пользователя, прописанного в файле доминирования.
		/// </returns>
		public bool IsRoot => _level == maxClientDominationRightLevel;

		/// <returns>
		///     Возвращает <see langword="true" /> в случае, когда данный уровень доступа
		///     является максимально допустимым уровнем доступа и соответствует значениям, при которых
		///     устанавливается опция "Недоступно" вместо конкретного уровня разрешения.
		/// </returns>
		public bool IsUnavailable => _level > maxClientDominationRightLevel;

		/// <summary>
		///     Создает экземпляр структуры с уровнем допуска в серверном представлении.
		///     Уровень допуска преобразуется в клиентское представление.
		/// </summary>
		/// <param name="value">
		///     Уровень допуска в серверном представлении.
		/// </param>
		/// <exception cref="ArgumentException">
		///     значение параметра <paramref name="value" />
		///     находится за допустимытм пределом. Значения уровня доступа могут
		///     находиться в пределах от 0 до 120.
		/// </exception>
		public AccessLevel(int value)
		{
			// The server value is converted to the client scale. For example, server 25 gives
			// client 3, server 105 gives 11, and server 120 gives 12.
			_level = server2app(value);
		}

		/// <summary>
		///     Возвращает представление уровня доступа в дружественном к пользователю виде.
		/// </summary>
		public string ToUserFriendlyString()
		{
			return _level.ToString();
		}

		/// <summary>
		///     Перегрузка возвращает значение уровня доступа в серверном представлении.
		/// </summary>
		public override string ToString()
		{
			// ToString yields the server scale, not the user-visible number. For example, client 3
			// prints as "30". Use ToUserFriendlyString for display.
			return app2server(_level).ToString();
		}

		/// <summary>
		///     Возвращает значение в том же виде,
		///     как его представляет сервер.
		/// </summary>
		/// <returns>
		///     Значение уровня допуска в серверном варианте.
		/// </returns>
		internal int ToServerValue()
		{
			return app2server(_level);
		}

		/// <summary>
		///     Преобразует строковый вид уровня доступа в структуру
		///     <see cref="AccessLevel" />. Например,
		///     <example>object level = AccessLevel.Parse("1");</example>
		///     В данном примере, переменная <code>level</code> будет представлять
		///     уровень доступа с настройкой уровня доступа, равной 1.
		/// </summary>
		public static object Parse(string value)
		{
			// This throws on text that is not an integer (FormatException) and on values outside
			// 0..120 (ArgumentException from the conversion).
			return new AccessLevel(int.Parse(value));
		}

		/// <summary>
		///     Преобразование строки в уровень доступа <see cref="AccessLevel" />.
		/// </summary>
		/// <param name="s">
		///     Преобразовываемая строка.
		/// </param>
		/// <param name="accessLevel"></param>
		/// <returns>
		///     Возвращает <see langword="true" /> в случае успеха, иначе
		///     <see langword="false" />.
		/// </returns>
		public static bool TryParse(string s, out AccessLevel accessLevel)
		{
			// Out-of-range numbers still throw ArgumentException from the constructor. Only
			// non-numeric text returns false.
			if (int.TryParse(s, out int level))
			{
				accessLevel = new AccessLevel(level);
				return true;
			}

			accessLevel = ZeroLevel;
			return false;
		}

		public bool Equals(AccessLevel other)
		{
			return _level == other._level;
		}

		public int CompareTo(AccessLevel other)
		{
			return _level.CompareTo(other._level);
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}

			return obj is AccessLevel level && Equals(level);
		}

		public override int GetHashCode()
		{
			// The hash is the client level, which is consistent with Equals comparing only _level.
			return _level;
		}

		/// <summary>
		///     Проверяет, является ли текущий уровень доступа более высоким, чем уровень доступа <paramref name="y" />
		/// </summary>
		public static bool operator >(AccessLevel x, AccessLevel y) => x._level > y._level;

		/// <summary>
		///     Проверяет, является ли текущий уровень доступа более низким, чем уровень доступа <paramref name="y" />
		/// </summary>
		public static bool operator <(AccessLevel x, AccessLevel y) => x._level < y._level;

		/// <summary>
		///     Проверяет, является ли текущий уровень доступа более высоким или равным уровню доступа <paramref name="y" />
		/// </summary>
		public static bool operator >=(AccessLevel x, AccessLevel y) => x._level >= y._level;

		/// <summary>
		///     Проверяет, является ли текущий уровень доступа более низким или равным уровню доступа <paramref name="y" />
		/// </summary>
		public static bool operator <=(AccessLevel x, AccessLevel y) => x._level <= y._level;

		/// <summary>
		///     Проверяет, равен ли текущий уровень доступа уровню доступа <paramref name="y" />
		/// </summary>
		public static bool operator ==(AccessLevel x, AccessLevel y) => x._level == y._level;

		/// <summary>
		///     Проверяет, не равен ли текущий уровень доступа уровню доступа <paramref name="y" />
		/// </summary>
		public static bool operator !=(AccessLevel x, AccessLevel y) => x._level != y._level;

		/// <summary>
		///     Выполняет попытку инкремента уровня доступа.
		/// </summary>
		/// <param name="newValue">
		///     Новое значение уровня доступа в случае успеха возвращаемое через параметр. Имеет
		///     значение <see cref="ZeroLevel" /> в случае провала операции.
		/// </param>
		/// <returns>
		///     Возвращает <see langword="true" />, если инкремент уровня
		///     доступа прошел успешно, то есть текущий уровень доступа не
		///     является максимальным для данного типа. Возвращает
		///     <see langword="false" /> в случае, когда операция инкремента
		///     закончилась неудачей.
		/// </returns>
		public bool TryIncrement(out AccessLevel newValue)
		{
			if (IsMax)
			{
				newValue = ZeroLevel;
				return false;
			}

			// The step is made on the client scale and then sent back through the server scale.
			// For example, client 3 becomes server 40, which becomes client 4, and client 10
			// becomes server 101, which becomes client 11.
			newValue = new AccessLevel(app2server(_level + 1));
			return true;
		}

		/// <summary>
		///     Выполняет попытку декремента (декрементирования) уровня доступа.
		/// </summary>
		/// <param name="newValue">
		///     Новое значение уровня доступа в случае успеха возвращаемое через параметр. Имеет
		///     значение <see cref="ZeroLevel" /> в случае провала операции.
		/// </param>
		/// <returns>
		///     Возвращает <see langword="true" />, если декремент уровня
		///     доступа прошел успешно, то есть текущий уровень доступа не
		///     является минимальным для данного типа. Возвращает
		///     <see langword="false" /> в случае, когда операция декремента
		///     закончилась неудачей.
		/// </returns>
		public bool TryDecrement(out AccessLevel newValue)
		{
			if (IsMin)
			{
				newValue = ZeroLevel;
				return false;
			}

			// For example, client 2 becomes server 1, which converts back to client 1. Because
			// IsMin stops at 1, the result never drops below 1.
			newValue = new AccessLevel(app2server(_level - 1));
			return true;
		}

		private static int server2app(int value)
		{
			// Server values must lie in 0..120. Anything outside that range throws before any
			// mapping is done.
			if (value > maxServerNVRRightLevel || value < minServerRightLevel)
			{
				throw new ArgumentException(
					$"Значение уровня доступа должно находиться в пределах от {minServerRightLevel} до {maxServerNVRRightLevel}",
					"value");
			}

			// The top values are handled first: 120 maps to 12, and 101..119 map to 11, before the
			// division by ten is applied.
			if (value >= maxServerNVRRightLevel)
			{
				return maxClientNVRRightLevel;
			}

			if (value >= maxServerDominationRightLevel)
			{
				return maxClientDominationRightLevel;
			}

			// Values round up to the next ten. For example, 25 maps to 3, 30 maps to 3, 1 maps to
			// 1, and 0 maps to 0.
			int remainder = value % 10;
			value /= 10;

			if (remainder > 0)
			{
				value++;
			}

			return value <= 0 ? 0 : value;
		}

		private static int app2server(int value)
		{
			// Client values must lie in 0..12.
			if (value > maxClientNVRRightLevel || value < minClientRightLevel)
			{
				throw new ArgumentException(
					$"Значение уровня доступа должно находиться в пределах от {minClientRightLevel} до {maxClientNVRRightLevel}",
					"value");
			}

			// Client 11 and 12 both map back to server 101, so the round trip is not exact at the
			// top of the range.
			if (value >= maxClientDominationRightLevel)
			{
				return maxServerDominationRightLevel;
			}

			// Client levels 0 and 1 keep their value as server values. From 2 upward the level is
			// multiplied by ten, for example 5 becomes 50.
			if (value > 1)
			{
				value = value * 10;
			}

			return value;
		}

		/// <summary>
		///     Уровень доступа доминации.
		/// </summary>
		[UsedImplicitly] public static readonly AccessLevel MaxDominationLevel = new AccessLevel(maxServerDominationRightLevel);

		/// <summary>
		///     Максимальный уровень доступа для сервера TelreRex NVR.
		/// </summary>
		[UsedImplicitly] public static readonly AccessLevel MaxNVRLevel = new AccessLevel(maxServerNVRRightLevel);

		/// <summary>
		///     Максимальный уровень доступа для пользователя.
		/// </summary>
		[UsedImplicitly] public static readonly AccessLevel MaxUserLevel = new AccessLevel(maxServerDominationRightLevel - 1);

		#region Секция констант для определения уровней доступа клиента и сервера

		/// <summary>
		///     Минимальный уровень допуска клиента.
		/// </summary>
		private const int minClientRightLevel = 0;

		/// <summary>
		///     Максимальный уровень допуска клиента.
		/// </summary>
		private const int maxClientRightLevel = 12;

		/// <summary>
		///     Максимальный уровень допуска клиента при доминации.
		/// </summary>
		private const int maxClientDominationRightLevel = maxClientRightLevel - 1;

		/// <summary>
		///     Максимальный уровень допуска клиента для NVR-сервера.
		/// </summary>
		private const int maxClientNVRRightLevel = maxClientRightLevel;

		/// <summary>
		///     Минимальный уровень допуска сервера.
		/// </summary>
		private const int minServerRightLevel = 0;

		/// <summary>
		///     Максимальный уровень допуска сервера.
		/// </summary>
		private const int maxServerRightLevel = maxClientRightLevel * 10;

		/// <summary>
		///     Максимальный уровень допуска сервера при доминации.
		/// </summary>
		private const int maxServerDominationRightLevel = 101;

		/// <summary>
		///     Максимальный уровень допуска NVR-сервера.
		/// </summary>
		private const int maxServerNVRRightLevel = maxServerRightLevel;

		/// <summary>
		///     Внутреннее значение уровня допуска (для клиентского ПО).
		/// </summary>
		private readonly int _level;

		#endregion
	}
}
