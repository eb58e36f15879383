/*
 * Client-side entry point for camera discovery on a TelreRex server: every public operation first
 * checks the server version through TelreRexServerFeatures and throws NotSupportedException when
 * discovery is unsupported. Fire-and-forget operations send a command straight through the server,
 * while the list query and the two IP-conflict operations go through RequestResponseInteraction
 * instances that complete their tasks from the next matching server message. The three
 * interactions are created in the constructor and each subscribes to server messages, so Dispose
 * is needed to detach them.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using TelreRex.Messaging;

namespace TelreRex;

internal class OnvifCamerasDiscoveryService : IOnvifCamerasDiscoveryService
{
	private readonly TelreRexServer _server;
	private readonly RequestResponseInteraction<DiscoveredOnvifCameras, IReadOnlyList<DiscoveredOnvifCamera>> _onvifCamerasDiscoveryInteraction;
	private readonly RequestResponseInteraction<IpConflictResolveSignal, object?> _resolveIpConflictsCommandInteraction;
	private readonly RequestResponseInteraction<IpConflictCreateSignal, object?> _createIpConflictsCommandInteraction;

	/// <summary>
	/// Forwards subscriptions straight to the server's event, so handlers are stored on the server
	/// and not on this service.
	/// </summary>
	public event EventHandler<IPCamErrorArgs>? IPCamError
	{
		add => _server.IPCamError += value;
		remove => _server.IPCamError -= value;
	}

    public OnvifCamerasDiscoveryService(TelreRexServer server)
	{
		_server = server;

		// Each interaction maps its server message to the task result: discovery yields the camera
		// list, and the two conflict signals go through CheckForErrors, which yields null or
		// throws.
		_onvifCamerasDiscoveryInteraction = new RequestResponseInteraction<DiscoveredOnvifCameras, IReadOnlyList<DiscoveredOnvifCamera>>(server, response => response.Cameras);
		_resolveIpConflictsCommandInteraction = new RequestResponseInteraction<IpConflictResolveSignal, object?>(server, CheckForErrors);
		_createIpConflictsCommandInteraction = new RequestResponseInteraction<IpConflictCreateSignal, object?>(server, CheckForErrors);
	}

	public void Dispose()
	{
		_onvifCamerasDiscoveryInteraction.Dispose();
		_resolveIpConflictsCommandInteraction.Dispose();
		_createIpConflictsCommandInteraction.Dispose();
	}

	public Task<IReadOnlyList<DiscoveredOnvifCamera>> GetDiscoveredOnvifCamerasAsync(CancellationToken cancellationToken)
	{
        if (!TelreRexServerFeatures.IsDiscoveredOnvifCamerasSupported(_server.Version))
			throw new NotSupportedException();

		// The request is queued before the command is sent, and the task completes with the camera
		// list carried by the next DiscoveredOnvifCameras message.
		return _onvifCamerasDiscoveryInteraction.SendRequestAsync(new GetJsonCommand("onvifDiscovery"), cancellationToken);
	}

	public void Discovery()
	{
        if (!TelreRexServerFeatures.IsDiscoveredOnvifCamerasSupported(_server.Version))
			throw new NotSupportedException();

		_server.SendRequest(new OnvifDiscoveryCommand());
	}

	public void Clear()
	{
        if (!TelreRexServerFeatures.IsDiscoveredOnvifCamerasSupported(_server.Version))
			throw new NotSupportedException();

		_server.SendRequest(new ClearOnvifDiscoveredCamerasCommand());
	}

	public void StartMaster()
	{
        if (!TelreRexServerFeatures.IsDiscoveredOnvifCamerasSupported(_server.Version))
			throw new NotSupportedException();

		// Before the start command is sent, every channel whose MediaType equals 82 gets the ONVIF
		// camera password from the server settings.
		foreach (var channel in _server.Channels)
			if (channel.MediaType == 82)
				channel.SetPasswordInternal(_server.Settings.OnvifCamPassword);

		_server.SendRequest(new StartOnvifDiscoveredCamerasMasterCommand());
	}

	public Task ResolveIpConflictsAsync(IPAddress firstIp, IPAddress lastIp, int prefixLength, CancellationToken cancellationToken)
	{
        if (!TelreRexServerFeatures.IsDiscoveredOnvifCamerasSupported(_server.Version))
			throw new NotSupportedException();

		if (firstIp.AddressFamily != lastIp.AddressFamily)
			throw new ArgumentException("firstIp and lastIp should have the same AddressFamily");

		byte[] firstBytes = firstIp.GetAddressBytes();
        byte[] lastBytes = lastIp.GetAddressBytes();

        // All bytes except the last two must match, so the range can only vary in its final 16
        // bits.
        for (int i = 0; i < firstBytes.Length - 2; ++i)
		{
			if (firstBytes[i] != lastBytes[i])
				throw new ArgumentException("Difference between firstIp and lastIP should be lesser than 1024");
		}

		int firstTail = firstBytes[^2] * 256 + firstBytes[^1];
		int lastTail = lastBytes[^2] * 256 + lastBytes[^1];

		if (lastTail - firstTail > 1024)
			throw new ArgumentException("Difference between firstIp and lastIP should be lesser than 1024");

		return _resolveIpConflictsCommandInteraction.SendRequestAsync(new ResolveIpCamerasConflictsCommand(firstIp, lastIp, prefixLength), cancellationToken);
	}

	public Task CreateIpConflictsAsync(IPAddress pattern, IPAddress newIp, int prefixLength, CancellationToken cancellationToken)
	{
        if (!TelreRexServerFeatures.IsDiscoveredOnvifCamerasSupported(_server.Version))
			throw new NotSupportedException();

		return _createIpConflictsCommandInteraction.SendRequestAsync(new CreateIpCamerasConflictsCommand(pattern, newIp, prefixLength), cancellationToken);
	}

	/// <summary>
	/// A signal without Finished set throws here, which faults every request pending on that
	/// interaction.
	/// </summary>
	private static object? CheckForErrors(IpConflictResolveSignal response)
	{
		if (!response.Finished)
			throw new Exception($"Unexpected server answer '{response}'");

		return null;
	}

	private static object? CheckForErrors(IpConflictCreateSignal response)
	{
		if (!response.Finished)
			throw new Exception($"Unexpected server answer '{response}'");

		return null;
	}
}
