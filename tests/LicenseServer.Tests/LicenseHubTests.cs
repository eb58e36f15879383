using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LicenseServer.Domain;
using LicenseServer.StandIn;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace LicenseServer.Tests;

public class LicenseHubTests
{
	private const string Secret = "shared secret";

	private sealed class Reporter : LicenseHub.IReporter
	{
		public readonly List<string> Reports = new();
		public void InvalidIdempotencyKey() => Reports.Add("key");
		public void InvalidSignature() => Reports.Add("signature");
		public void ResponseError(string error) => Reports.Add(error);
	}

	/// <summary>
	/// Answers with a correctly signed grant that carries another request's idempotency key.
	/// </summary>
	public class OtherKeyHub : Hub
	{
		public async IAsyncEnumerable<TriggersLicenseResponse> AcquireTriggersModuleLicense(TriggersLicenseRequest request)
		{
			await Task.Yield();
			var otherKey = IdempotencyKey.CreateNew();
			yield return new TriggersLicenseResponse(request.TriggersCount, otherKey, Secret.SignRequestData(otherKey, request.TriggersCount), []);
		}
	}

	internal static async Task<WebApplication> StartStandInAsync(string secret)
	{
		var app = StandInLicenseServer.Build(["--urls", "http://127.0.0.1:0", $"--Secret={secret}"]);
		await app.StartAsync();
		return app;
	}

	internal static Uri Address(WebApplication app) => new(app.Urls.First());

	/// <summary>
	/// The first count granted, and what the reporter was told, one report a line.
	/// </summary>
	private static async Task<(uint Granted, string Reports)> AcquireTriggersAsync(WebApplication server, string secret)
	{
		var hub = await LicenseHub.CreateAsync(Address(server), builder => builder, default);
		var reporter = new Reporter();
		try
		{
			await foreach (var granted in hub.AcquireTriggersModuleLicense(4, secret, reporter, default))
				return (granted, string.Join("\n", reporter.Reports));
			throw new InvalidOperationException("The hub sent no reply");
		}
		finally
		{
			await hub.DisposeAsync();
		}
	}

	[Fact]
	public async Task TheStandInRefusesWithASignedReply()
	{
		await using var server = await StartStandInAsync(Secret);

		Assert.Equal((0u, "No licence: this licence server refuses every request"), await AcquireTriggersAsync(server, Secret));
	}

	[Fact]
	public async Task RepliesWithAWrongSignatureOrKeyAreRejected()
	{
		await using (var server = await StartStandInAsync("another secret"))
			Assert.Equal((0u, "signature"), await AcquireTriggersAsync(server, Secret));

		var builder = WebApplication.CreateBuilder();
		builder.WebHost.UseUrls("http://127.0.0.1:0");
		builder.Services.AddSignalR();
		await using var otherKeyServer = builder.Build();
		otherKeyServer.MapHub<OtherKeyHub>("/" + LicenseHub.UriPath);
		await otherKeyServer.StartAsync();

		Assert.Equal((0u, "key"), await AcquireTriggersAsync(otherKeyServer, Secret));
	}
}
