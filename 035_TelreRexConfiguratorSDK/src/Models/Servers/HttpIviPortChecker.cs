/*
 * Checks the safe region port, with 7008 as its default, against the HTTP digest port and the
 * other adapter's safe region port.
 */
namespace TelreRex.Configurator.SDK.Models.Servers;

public class HttpIviPortChecker : HttpPortChecker
{
	protected override int DefaultValue => 7008;

	public HttpIviPortChecker(IVideoServer server, int? safeRegionPort) : base(safeRegionPort, GetUsedValues(server, safeRegionPort))
	{
	}

	private static IReadOnlyList<int> GetUsedValues(IVideoServer server, int? currentValue)
	{
		List<int> usedValues = new List<int>(2);
		using ICommonSettings commonSettings = server.CreateCommonSettings();
		if (commonSettings.HttpDigestPort.HasValue)
			usedValues.Add(commonSettings.HttpDigestPort.Value);

		using INetworkSettings next = server.CreateNetworkSettings();
		// Ports equal to the value under edit are skipped, so an adapter's own current port never
		// counts as a conflict.
		if (next.PrimaryIntegrationAdapter.SafeRegionPort.HasValue && next.PrimaryIntegrationAdapter.SafeRegionPort != currentValue)
			usedValues.Add(next.PrimaryIntegrationAdapter.SafeRegionPort.Value);
		if (next.ClientsSecondIntegrationAdapter.SafeRegionPort.HasValue && next.ClientsSecondIntegrationAdapter.SafeRegionPort != currentValue)
			usedValues.Add(next.ClientsSecondIntegrationAdapter.SafeRegionPort.Value);

		return usedValues;
	}
}
