using System;

namespace TelreRex.Analytics.Core
{
	/// <summary>
	/// What a certificate check service answers about a QR code: the certificate's number and
	/// expiry, and its holder. The response converters fill it field by field.
	/// </summary>
	public class QrVerificationData
	{
		public string CodeNumber { get; set; }

		public DateTime ExpiredAt { get; set; }

		public string SurName { get; set; }

		public DateTime BirthDate { get; set; }

		public string Passport { get; set; }
	}
}
