/*
 * Edits the settings of the channel's ObjectRemoved detector: a minimum time in seconds, plus the
 * object size range that the base class handles. OnParameterInitialized copies the detector's
 * values into bindable properties. Each later MinTime change is written straight back to the
 * detector through OnPropertyChanged, and InternalApply writes it once more.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using ConfigGUI.View.EditChannelModules.Module;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;

namespace ConfigGUI.ViewModel.EditChannelModules.Module;

public sealed class AnalyticsModuleObjectGrabedViewModel(AnalyticServiceHttp httpService)
   : ObjectedAnalyticsModuleBase<AnalyticsModuleObjectGrabed>(httpService)
{
   private float _minTime;

   /// <summary>
   /// Looked up again on every access. First throws if the channel has no ObjectRemoved entry, and
   /// the cast throws if that entry holds another settings type.
   /// </summary>
   public override ObjectRemovedDetectorSettings Detector => (ObjectRemovedDetectorSettings)ChannelInfo
                                                                                           .AnalyticsChannel
                                                                                           .Analytics
                                                                                           .Detectors
                                                                                           .First(d => d.Key is
                                                                                           AnalyticsDetectorType.
                                                                                           ObjectRemoved).Value;

   /// <summary>
   /// Held as float seconds and turned into a TimeSpan on write; for example, 2.5 becomes
   /// TimeSpan.FromSeconds(2.5), which is 2500 ms on the detector.
   /// </summary>
   public float MinTime
   {
      get => _minTime;
      set => RaisePropertyChanged(ref _minTime, value);
   }

   protected override void ShapesOnRemove(object sender, NotifyCollectionChangedEventArgs e)
   {
      base.ShapesOnRemove(sender, e);

      // Only the first removed item in the event is taken, and it is dropped from Shapes after the
      // base handling.
      var figure = (RendaTra.ShapeRule)e.OldItems[0];
      Shapes.Remove(figure);
   }

   protected override void SetMinSize()
      => Detector.MinObjectSize = GetMinSize();

   protected override void SetMaxSize()
      => Detector.MaxObjectSize = GetMaxSize();

   protected override void OnParameterInitialized()
   {
      base.OnParameterInitialized();

      // The setter raises a change, so OnPropertyChanged writes the same value straight back to
      // Detector.MinimumTime.
      MinTime = (float)Detector.MinimumTime.TotalSeconds;

      OnParameterObjectInitialized(Detector.MinObjectSize, Detector.MaxObjectSize);
   }

   protected override void OnPropertyChanged(string? propertyName = null)
   {
      base.OnPropertyChanged(propertyName);

      if (propertyName == nameof(MinTime)) Detector.MinimumTime = TimeSpan.FromSeconds(MinTime);
   }

   protected override void InternalApply()
   {
      Detector.MinimumTime = TimeSpan.FromSeconds(MinTime);
   }
}
