using ConfigGUI.Model.Data;
using ConfigGUI.Services;
using ConfigGUI.ViewModel.EditChannelModules.EditChannelModules;
using Newtonsoft.Json;
using Core = TelreRex.Analytics.Core;
using TelreRex.Analytics.Core.Services;
using TelreRex.Analytics.SDK;
using Xunit;
using CoreChannel = TelreRex.Analytics.Core.Configuration.Channel;

namespace ConfigGUI.Tests;

/// <summary>
/// An external smart camera as the channel's source: the detectors ticked in the camera's
/// list are saved under the names that the analytics core reads, and only their events pass.
/// </summary>
public class ExternalSourceDetectorsTests
{
    [Fact]
    public void CheckedCameraDetectorsReachTheCoreUnderTheNamesItReads()
    {
        var items = new[] { new Core.SokolDetectorInfo("fire", true), new Core.SokolDetectorInfo("smoke", true), new Core.SokolDetectorInfo("weapon", false) }
            .Select(detector => ExternalSourceDetectorSelection.CreateItem(detector, null))
            .ToList();
        items[1].IsChecked = false;
        var modules = ExternalSourceDetectorSelection.GetSelectedDetectorNames(items).ToArray();

        Assert.Equal([AnalyticsDetectorType.FireDetector], ExternalSourceDetectorSelection.MapToAnalyticsDetectors(modules));

        var channel = new AnalyticsChannel
        {
            Name = "Gate", Source = "telrerex://127.0.0.1:7000/1",
            ExternalSourceSettings = new ExternalSourceSettings { EventSourceType = EventSourceType.Camera, Modules = modules },
        };
        var sent = JsonConvert.SerializeObject(channel.ConstructSdkChannel().ExternalSourceSettings);
        var core = new CoreChannel { ExternalSourceSettings = JsonConvert.DeserializeObject<Core.Configuration.ExternalSourceSettings>(sent)! };

        Assert.Equal(TelreRex.Analytics.Core.Configuration.EventSourceType.Camera, core.ExternalSourceSettings.SourceType);
        var mapping = new EventToDetectorMappingService();
        Assert.True(mapping.IsEventEnabled(core, new Core.FireDetectedEvent()));
        Assert.False(mapping.IsEventEnabled(core, new Core.SmokeDetectedEvent()));
        Assert.False(mapping.IsEventEnabled(core, new Core.WeaponAppearedEvent()));
    }

    [Fact]
    public void ACameraSavedWithoutAPasswordOpensWithoutOne()
    {
        var source = ExternalSourceConnectionSettings.FromInput("10.0.0.5", "80", "admin", "").BuildSourceUri("onvif");

        Assert.True(ExternalSourceConnectionSettings.TryParse(source, out var opened));
        Assert.Equal(("admin", ""), (opened!.Login, opened.Password));
    }
}
