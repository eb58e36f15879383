/*
 * Checks the HTTP digest port, with 7004 as its default, against the safe region ports of both
 * integration adapters.
 */
using System.Diagnostics.CodeAnalysis;

namespace TelreRex.Configurator.SDK.Models.Servers;

public class HttpDigestPortChecker : HttpPortChecker
{
	protected override int DefaultValue => 7004;

	public HttpDigestPortChecker(IVideoServer server, int? httpDigestPort) : base(httpDigestPort, GetUsedValues(server))
	{
	}

	private static IReadOnlyList<int> GetUsedValues(IVideoServer server)
	{
		// The settings object is disposed once both port values have been copied out.
		List<int> usedPorts = new List<int>(2);
		using (INetworkSettings netSettings = server.CreateNetworkSettings())
		{
			if (netSettings.PrimaryIntegrationAdapter.SafeRegionPort.HasValue)
				usedPorts.Add(netSettings.PrimaryIntegrationAdapter.SafeRegionPort.Value);
			if (netSettings.ClientsSecondIntegrationAdapter.SafeRegionPort.HasValue)
				usedPorts.Add(netSettings.ClientsSecondIntegrationAdapter.SafeRegionPort.Value);
			return usedPorts;
		}
	}
}
