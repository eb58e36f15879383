using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using LicenseServer.AnalyticsServer;
using LicenseServer.Domain;
using Xunit;

namespace LicenseServer.Tests;

public class PresetsApiTests
{
	[Fact]
	public async Task APresetIsCreatedUpdatedListedAndDeletedOverRest()
	{
		await using var server = await LicenseHubTests.StartStandInAsync("secret");
		using var httpClient = new HttpClient();
		var api = new PresetsApi(httpClient, new Uri(LicenseHubTests.Address(server), "/somewhere/else"));
		var license = new AnalyticsServerLicense(8, 0, [new ModulesLicense("TelreRex-FaceDetectorSettings", 2)], [], []);

		var created = await api.CreateAsync(new AddAnalyticsServerLicensePresetRequest("Entrance", license), default);
		Assert.True(created.IsSuccess);
		Assert.Equal(license, created.Value!.License);
		var id = created.Value.Id;

		var updated = await api.UpdateAsync(id, new UpdateAnalyticsServerLicensePresetRequest(null, new AnalyticsServerLicensePatch(16, null, null, null, null)), default);
		Assert.Equal(created.Value with { License = license with { MaxChannels = 16 } }, updated.Value);
		Assert.Equal(new[] { updated.Value }, (await api.GetAllAsync(default)).Value);

		Assert.True((await api.DeleteAsync(id, default)).IsSuccess);
		var missing = await api.GetAsync(id, default);
		Assert.Equal(HttpStatusCode.NotFound, missing.StatusCode);
		Assert.False(missing.IsSuccess);
		Assert.Null(missing.Value);
		Assert.False((await api.DeleteAsync(id, default)).IsSuccess);
	}
}
