using ConfigGUI.Model;
using ConfigGUI.Model.Analytics;
using ConfigGUI.ViewModel.EditChannelModules;
using Xunit;
using Sdk = TelreRex.Analytics.SDK;

namespace ConfigGUI.Tests;

/// <summary>
/// The channel editor: a new channel, its detector modules and its automation rules, through the
/// model code that AnalyzeSettingsViewModel and EditChannelViewModel run (their view models need
/// WPF, which does not run here).
/// </summary>
public class ChannelEditorTests
{
    /// <summary>
    /// A new channel is sent to the server and then loaded into the server's channel list as
    /// AnalyzeSettingsViewModel.AddAnalyticsChannelToServerData does; the editor's save sends it back.
    /// </summary>
    [Fact]
    public void ANewChannelOnAnArmServerLoadsIntoTheChannelListAndSavesBack()
    {
        var sdkChannel = new Sdk.Channel("Канал 1") { ProcessorType = Sdk.ProcessorSourceType.Rockchip };
        sdkChannel.Analytics.Analyse.NeuroTracking = true;
        sdkChannel.Analytics.Analyse.FrameRate = Sdk.AnalysisFrameRate.UseFps;
        sdkChannel.Analytics.Analyse.FrameNumber = 14;

        var channel = new Model.Data.AnalyticsChannel
        {
            Index = 0,
            Name = sdkChannel.Name,
            IsEnabled = sdkChannel.IsEnabled,
            Analytics = new Model.Data.AnalyticsSettings(sdkChannel.Analytics),
            ChannelAutomationSettings = new Model.Data.ChannelAutomationSettings(sdkChannel.Automation),
            PostProcessingSettings = new Model.Data.PostProcessingSettings(sdkChannel.PostProcessing),
            ReactionOnPinState = new Model.Data.ReactionOnPinStateSettings(sdkChannel.ReactionOnPinState),
            Source = sdkChannel.Uri,
            ProcessorType = sdkChannel.ProcessorType,
        };

        var saved = channel.ConstructSdkChannel();
        Assert.Equal("Канал 1", saved.Name);
        Assert.Equal(Sdk.ProcessorSourceType.Rockchip, saved.ProcessorType);
        Assert.Equal(Sdk.AnalysisFrameRate.UseFps, saved.Analytics.Analyse.FrameRate);
        Assert.Equal(14, saved.Analytics.Analyse.FrameNumber);
        Assert.Empty(saved.Automation.AutomationSettings);
    }

    /// <summary>
    /// The module that EditChannelViewModel.AddModule puts in the tree for a detector is the
    /// one whose removal (RemoveModule) takes that detector out of the channel.
    /// </summary>
    [Fact]
    public void EachDetectorTheEditorAddsIsTheOneItsModuleRemoves()
    {
        foreach (var detector in Enum.GetValues<Sdk.AnalyticsDetectorType>())
        {
            AnaliticsModuleType module;
            try { module = AnalyticsHelper.ConvertDetectorsType(detector); }
            catch (ArgumentOutOfRangeException) { continue; }
            Assert.Equal(detector, module.ConvertBackDetectorsType());
        }
    }

    /// <summary>
    /// A rule made on the automation page (a trigger of the channel's fire detector, a user
    /// event of the video server) is saved as the server's trigger and action, and read back.
    /// </summary>
    [Fact]
    public void AnAutomationRuleIsSavedAsTheServerReadsIt()
    {
        var trigger = AnalyticsEventTrigger.GetAnalyticsEventTrigger(Sdk.AnalyticsDetectorType.Fire).Single();
        var action = new RaiseEventAction { ID = 7, Name = "Сирена" };
        var settings = new Model.Data.ChannelAutomationSettings(new Sdk.ChannelAutomationSettings());
        settings.AutomationSettings.Add(new AutomationSettings { Trigger = trigger, Action = action });

        var saved = settings.Convert().AutomationSettings.Single();
        Assert.IsType<Sdk.FireDetectedTrigger>(saved.Trigger);
        var savedAction = Assert.IsType<Sdk.RaiseEventAction>(saved.Action);
        Assert.Equal((7, "Сирена"), (savedAction.ID, savedAction.Name));

        var loaded = new Model.Data.ChannelAutomationSettings(new Sdk.ChannelAutomationSettings
        {
            AutomationSettings = [saved]
        }).AutomationSettings.Single();
        Assert.True(loaded.Trigger!.IsTheSame(trigger));
        Assert.True(loaded.Action!.IsTheSame(action));
    }

    /// <summary>
    /// A rule on the weapon detector's trigger is rebuilt from the event type that it was saved with.
    /// </summary>
    [Fact]
    public void AWeaponRuleIsRebuiltFromItsEventType()
    {
        var weapon = AnalyticsEventTrigger.GetAnalyticsEventTrigger(Sdk.AnalyticsDetectorType.Weapon).Single();
        Assert.True(AnalyticsEventTrigger.GetAnalyticsEventTrigger(weapon.EventType).IsTheSame(weapon));
    }

    /// <summary>
    /// A zone-active rule whose zone is not chosen yet is left out of the save, as the other
    /// zone rules are, and the channel's other rules are still saved.
    /// </summary>
    [Fact]
    public void AZoneActiveRuleWithNoZoneChosenIsLeftOutOfTheSave()
    {
        var fire = AnalyticsEventTrigger.GetAnalyticsEventTrigger(Sdk.AnalyticsDetectorType.Fire).Single();
        var settings = new Model.Data.ChannelAutomationSettings(new Sdk.ChannelAutomationSettings());
        settings.AutomationSettings.Add(new AutomationSettings { Trigger = fire, Action = new RaiseEventAction { ID = 7, Name = "Сирена" } });
        settings.AutomationSettings.Add(new AutomationSettings { Trigger = new ZoneActiveTrigger(1) { CurrentSetting = null }, Action = new RaiseEventAction { ID = 8, Name = "Свет" } });

        var saved = Assert.Single(settings.Convert().AutomationSettings);
        Assert.IsType<Sdk.FireDetectedTrigger>(saved.Trigger);
    }
}
