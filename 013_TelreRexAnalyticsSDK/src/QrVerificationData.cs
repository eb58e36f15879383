using System;

namespace TelreRex.Analytics.SDK
{
	/// <summary>
	/// Информация ответа Qr-кода по протоколу: "Каждый кодом будет именоваться как н32834198245981932". Заполняется согласовано с протоколом обмена.
	/// </summary>
	public class QrVerificationData
	{
		/// <summary>
		/// Дата рождения
		/// </summary>
		public DateTime BirthDate { get; }

		/// <summary>
		/// Фамилия
		/// </summary>
		public string SurName { get; }

		/// <summary>
		/// Серия и номер документа
		/// </summary>
		public string Passport { get; }

		/// <summary>
		/// Дата истечения срока использования карты.
		/// </summary>
		public DateTime ExpiredAt { get; }

		/// <summary>
		/// Номер Ваучера любой длинны
		/// </summary>
		public string CodeNumber { get; }

		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="codeNumber">Номер Ваучера любой длинны</param>
		/// <param name="surName">Фамилия</param>
		/// <param name="passport">Серия и номер документа</param>
		/// <param name="birthDate">Дата рождения</param>
		/// <param name="expiredAt">Дата истечения срока использования карты</param>
		public QrVerificationData(string codeNumber, string surName, string passport, DateTime birthDate, DateTime expiredAt)
		{
			// Only the code number is checked; a null or empty surname or passport is accepted as
			// given.
			if (string.IsNullOrEmpty(codeNumber))
				throw new ArgumentException("Value cannot be null or empty.", nameof(codeNumber));
			// All values are set once here; the properties have no setters, so the object cannot
			// change after construction.
			this.CodeNumber = codeNumber;
			this.SurName = surName;
			this.Passport = passport;
			this.BirthDate = birthDate;
			this.ExpiredAt = expiredAt;
		}
	}
}
