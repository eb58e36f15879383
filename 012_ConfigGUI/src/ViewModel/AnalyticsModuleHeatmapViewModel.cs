/*
 * Edits the heatmap detector of a channel. The stored period and the realtime period are shown as
 * whole minutes, and the realtime frequency as whole seconds. Each is written back to the detector
 * as a TimeSpan whenever its property changes. Object size handling belongs to
 * ObjectedAnalyticsModuleBase: this class passes the detector's min and max sizes into it, and
 * stores its GetMinSize and GetMaxSize results when the base calls SetMinSize and SetMaxSize.
 */
using ConfigGUI.Model;
using ConfigGUI.Properties;
using ConfigGUI.View.EditChannelModules.Module;
using ConfigGUI.ViewModel.Base;
using ConfigGUI.ViewModel.EditChannelModules;
using ChannelInfo = ConfigGUI.ViewModel.EditChannelModules.ChannelInfo;
using ConfigGUI.ViewModel.EditChannelModules.Module;
using MahApps.Metro.IconPacks;
using Microsoft.Extensions.Logging;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;
using Newtonsoft.Json;
using RendaTra;
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Timers;

namespace ConfigGUI.ViewModel;

public sealed class AnalyticsModuleHeatmapViewModel : ObjectedAnalyticsModuleBase<AnalyticsModuleHeatmap>
{
    private int _storageLevel;
    private int _level;
    private int _frequency;

    /// <summary>
    /// Looked up on every access. First throws if the channel has no Heatmap entry.
    /// </summary>
    public override HeatmapDetectorSettings Detector =>
        (HeatmapDetectorSettings)ChannelInfo.AnalyticsChannel.Analytics.Detectors
            .First(d => d.Key == AnalyticsDetectorType.Heatmap).Value;

    public int StorageLevel
    {
        get => _storageLevel;
        set => RaisePropertyChanged(ref _storageLevel, value);
    }

    public int Level
    {
        get => _level;
        set => RaisePropertyChanged(ref _level, value);
    }

    public int Frequency
    {
        get => _frequency;
        set => RaisePropertyChanged(ref _frequency, value);
    }

    public AnalyticsModuleHeatmapViewModel(AnalyticServiceHttp httpService) : base(httpService)
    {
    }

    /// <summary>
    /// Mirrors a removal from the figure into Shapes, using only the first item in OldItems.
    /// </summary>
    protected override void ShapesOnRemove(object sender, NotifyCollectionChangedEventArgs e)
    {
        base.ShapesOnRemove(sender, e);

        ShapeRule sh = (ShapeRule)e.OldItems[0];

        Shapes.Remove(sh);
    }

    protected override void OnParameterInitialized()
    {
        base.OnParameterInitialized();
        // The int casts truncate, so a period of 90.5 minutes shows as 90, and writing it back
        // stores 90 minutes.
        StorageLevel = (int)Detector.StorePeriod.TotalMinutes;
        Level = (int)Detector.RealtimePeriod.TotalMinutes;
        Frequency = (int)Detector.RealtimeFrequency.TotalSeconds;

        // Object sizes are handed to the base after the period fields are set and before
        // InitDetectorSettings runs.
        OnParameterObjectInitialized(Detector.MinObjectSize, Detector.MaxObjectSize);

        InitDetectorSettings();
    }

    protected override void OnPropertyChanged(string? propertyName = null)
    {
        base.OnPropertyChanged(propertyName);

        if (propertyName == nameof(StorageLevel))
            Detector.StorePeriod = TimeSpan.FromMinutes(StorageLevel);

        if (propertyName == nameof(Level))
            Detector.RealtimePeriod = TimeSpan.FromMinutes(Level);

        if (propertyName == nameof(Frequency))
            Detector.RealtimeFrequency = TimeSpan.FromSeconds(Frequency);
    }

    protected override void SetMinSize()
    {
        Detector.MinObjectSize = GetMinSize();
    }

    protected override void SetMaxSize()
    {
        Detector.MaxObjectSize = GetMaxSize();
    }

    protected override void InternalApply()
    {
    }
}
