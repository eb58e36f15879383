/*
 * Shared timing and retry constants for protocol commands, plus a guarded wrapper around preset
 * parsing.
 */
namespace TelreRex.PTZ
{
	internal class PTZHelper
	{
		public const int waitingAfterCommandTime = 250 * 1000;
		public const int sendCoutCommand		 = 1;
		public const int repeatCountSuccessDefault = 2;

		public const double multipierDefault = 1;

		public const uint MAX_OPTICAL_ZOOM = 18;			// максимальный оптический зум
		public const uint MAX_OPT_Z_POSITION = 0x4000;		// максимальная позиция с учетом оптики

		public const int defaultZoom = 1;

		/// <summary>
		/// Returns false for a null protocol, and turns any exception from the protocol's parser
		/// into false, such as Substring on a short string.
		/// </summary>
		public static bool parse_command_preset2(IPTZ protocol, string value, ref int address, ref int preset_no)
		{
			if (protocol == null)
				return false;

			try
			{
				return protocol.parse_command_preset(value, ref address, ref preset_no);
			}
			catch
			{
				// ignored
			}

			return false;
		}
	}
}
