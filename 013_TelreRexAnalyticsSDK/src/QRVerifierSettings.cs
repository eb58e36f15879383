/*
 * Extends the QR detector settings with a passport verification flag that starts off.
 */
namespace TelreRex.Analytics.SDK
{
	public class QRVerifierSettings : QRDetectorSettings
	{
		/// <summary>
		/// Включить распознавание паспортов
		/// </summary>
		public bool VerifyPassport { get; set; }

		public QRVerifierSettings()
		{
			VerifyPassport = false;
		}
	}
}
