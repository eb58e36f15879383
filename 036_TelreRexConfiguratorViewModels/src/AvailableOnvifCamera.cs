/*
 * Immutable record of one camera found on the network, holding its address, port, name, hardware
 * address, channel index and error texts, all set once by the constructor and exposed read-only.
 */
using System.Collections.Generic;

namespace TelreRex.Configurator.ViewModels
{
	public class AvailableOnvifCamera
	{
		public string Address { get; }
		public int Port { get; }
		public string Name { get; }
		public string HwAddr { get; }
		public int ChannelIndex { get; }
		public IReadOnlyList<string> Errors { get; }

		public AvailableOnvifCamera(string address, int port, string name, string hwAddr, int channelIndex, IReadOnlyList<string> errors)
		{
			Address = address;
			Port = port;
			Name = name;
			HwAddr = hwAddr;
			ChannelIndex = channelIndex;
			Errors = errors;
		}
	}
}
