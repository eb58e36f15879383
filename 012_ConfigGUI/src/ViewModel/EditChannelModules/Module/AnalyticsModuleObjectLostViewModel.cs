/*
 * Edits the settings of the channel's ObjectLeft detector: a minimum time in seconds, the
 * EmergedObjectType to watch for, and the object size range that the base class handles.
 * OnParameterInitialized copies these from the detector into bindable properties. Each later
 * change to MinTime or ObjectType is pushed back through OnPropertyChanged, and InternalApply
 * writes both values again.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using ConfigGUI.View.EditChannelModules.Module;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;

namespace ConfigGUI.ViewModel.EditChannelModules.Module;

public sealed class AnalyticsModuleObjectLostViewModel(AnalyticServiceHttp httpService)
   : ObjectedAnalyticsModuleBase<AnalyticsModuleObjectLost>(httpService)
{
   private float _minTime;
   private EmergedObjectType _objectType;

   /// <summary>
   /// Resolved on every access. It throws if the channel has no ObjectLeft detector or if that
   /// entry is not ObjectLeftDetectorSettings.
   /// </summary>
   public override ObjectLeftDetectorSettings Detector => (ObjectLeftDetectorSettings)ChannelInfo.AnalyticsChannel
                                                                                        .Analytics.Detectors.First(d =>
                                                                                           d.Key
                                                                                         == AnalyticsDetectorType
                                                                                           .ObjectLeft).Value;

   public float MinTime
   {
      get => _minTime;
      set => RaisePropertyChanged(ref _minTime, value);
   }

   /// <summary>
   /// Changing this property in the UI updates Detector.ObjectType at once, through
   /// OnPropertyChanged.
   /// </summary>
   public EmergedObjectType ObjectType
   {
      get => _objectType;
      set => RaisePropertyChanged(ref _objectType, value);
   }

   protected override void ShapesOnRemove(object sender, NotifyCollectionChangedEventArgs e)
   {
      base.ShapesOnRemove(sender, e);

      // Only the first removed item in the event is taken, and it is removed from Shapes after the
      // base handling.
      var figure = (RendaTra.ShapeRule)e.OldItems[0];
      Shapes.Remove(figure);
   }

   protected override void OnParameterInitialized()
   {
      base.OnParameterInitialized();

      // Stored as float seconds; for example, a 1500 ms MinimumTime reads as 1.5.
      MinTime = (float)Detector.MinimumTime.TotalSeconds;

      OnParameterObjectInitialized(Detector.MinObjectSize, Detector.MaxObjectSize);

      // Assigned last. Like MinTime, its change notification writes the value back to the detector
      // immediately.
      ObjectType = Detector.ObjectType;
   }

   protected override void OnPropertyChanged(string? propertyName = null)
   {
      base.OnPropertyChanged(propertyName);

      if (propertyName == nameof(MinTime)) Detector.MinimumTime = TimeSpan.FromSeconds(MinTime);

      if (propertyName == nameof(ObjectType)) Detector.ObjectType = ObjectType;
   }

   protected override void SetMinSize()
      => Detector.MinObjectSize = GetMinSize();

   protected override void SetMaxSize()
      => Detector.MaxObjectSize = GetMaxSize();

   /// <summary>
   /// Writes both values again in one step, independent of the per-change writes in
   /// OnPropertyChanged.
   /// </summary>
   protected override void InternalApply()
   {
      Detector.MinimumTime = TimeSpan.FromSeconds(MinTime);
      Detector.ObjectType = ObjectType;
   }
}
