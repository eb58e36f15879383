using System;

namespace TelreRex.IPCamsDesc
{
	/// <summary>
	///     Перечисление представляет транспортные протоколы RTSP.
	/// </summary>
	[Flags]
	public enum RTSPTransportType
	{
		/// <summary>
		///     Протокол UDP.
		/// </summary>
		UDP = 1,

		/// <summary>
		///     Протокол TCP.
		/// </summary>
		TCP = 2,

		/// <summary>
		///     Протоколы UDP и TCP.
		/// </summary>
		All = UDP | TCP
	}
}
