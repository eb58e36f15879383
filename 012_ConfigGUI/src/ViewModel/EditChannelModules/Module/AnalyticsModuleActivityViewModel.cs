/*
 * View model for activity-detector zones. It keeps the drawn Shapes and the per-zone Times list
 * aligned by index and writes both into the ActivityDetectorSettings taken from the channel's
 * detector dictionary. OnParameterInitialized loads stored areas and alarm times, then
 * InitDetectorSettings turns the stored polygons into editable ShapeRules. Shape add and remove
 * events insert or delete the matching ZoneTimeData, and InternalApply copies deletable,
 * unrestricted shapes and their times back to the detector. ZoneTimeData holds one zone's times
 * and labels, and ReactionTimeHelper maps between a fixed set of second values and a 1–120 scale.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using ConfigGUI.Model;
using ConfigGUI.ViewModel.Base;
using ConfigGUI.View.EditChannelModules.Module;
using Config.GUI.Helpers.Wpf;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;
using RendaTra;
using Color = System.Windows.Media.Color;
using Point = System.Windows.Point;

namespace ConfigGUI.ViewModel.EditChannelModules.Module
{
	public sealed class AnalyticsModuleActivityViewModel : ObjectedAnalyticsModuleBase<AnalyticsModuleActivity>
	{
		private bool _isMaxZoneCount;
		/// <summary>
		/// Analytics polygons: first loaded from Detector.Areas, then rebuilt from Shapes on each
		/// InternalApply.
		/// </summary>
		private List<Polygon> _shapes;
		/// <summary>
		/// Looked up on every access; First throws if no Activity entry exists, and the cast throws
		/// if that entry has another settings type.
		/// </summary>
		public override ActivityDetectorSettings Detector =>
			(ActivityDetectorSettings)ChannelInfo.AnalyticsChannel.Analytics.Detectors
				.First(d => d.Key == AnalyticsDetectorType.Activity).Value;

		public bool IsMaxZoneCount
		{
			get => _isMaxZoneCount;
			set => RaisePropertyChanged(ref _isMaxZoneCount, value);
		}

		private int _maxZoneCount = 4;
		/// <summary>
		/// Source of ZoneTimeData IDs; it only grows, so after a removal new zones are not
		/// renumbered. Example: zones 0, 1, 2 loaded, one removed, then one added gives ID 3.
		/// </summary>
		private int _zoneCount = 0;
		public ObservableCollection<ZoneTimeData> Times { get; set; } = new();
		public ICommand AddZoneCommand { get; }

		public AnalyticsModuleActivityViewModel(AnalyticServiceHttp httpService) : base(httpService)
		{
			AddZoneCommand = new CommandHandler(AddZone, null);
		}

		protected override void SetMinSize()
		{
			Detector.MinObjectSize = GetMinSize();
		}

		protected override void SetMaxSize()
		{
			Detector.MaxObjectSize = GetMaxSize();
		}

		protected override void ShapesOnCollectionChanged(object a, NotifyCollectionChangedEventArgs __)
		{
			// Only deletable, unrestricted shapes count toward the limit; with _maxZoneCount 4,
			// the fourth such shape sets the flag.
			IsMaxZoneCount = Shapes.Count(sh => sh.CanBeDeleted && !sh.IsRestricted) >= _maxZoneCount;
		}

		private void AddZone()
		{
			// The new zone is a centred square of side 0.3: pos = 0.35, corners (0.35,0.35) to
			// (0.65,0.65).
			double size = 0.3;
			double pos = (1 - size) / 2;

			// The ID continues after the last shape's ID, or starts at 0 when the list is empty.
			int id = Shapes.Count == 0 ? 0 : Shapes.Last().ID + 1;

			// These constructor arguments match the ones in InitDetectorSettings, so added and
			// loaded zones look the same.
			var rule = new ShapeRule(
				id,
				"Зона активности",
				true,
				false,
				true,
				new[]
			{
				new Point(pos, pos),
				new Point(pos + size, pos),
				new Point(pos + size, pos + size),
				new Point(pos, pos + size)
			}, true, 8, 3, false, null, null, "5 2");
			Shapes.Add(rule);
			Apply();
		}

		/// <summary>
		/// Creates one ShapeRule per stored polygon with IDs 0, 1, 2 in list order, widening the
		/// float point coordinates to WPF doubles.
		/// </summary>
		protected override void InitDetectorSettings()
		{
			int index = 0;
			foreach (var shape in _shapes)
			{
				var pointsList = new List<Point>();
				foreach (var point in shape.Points)
				{
					float x = point.X;
					float y = point.Y;
					pointsList.Add(new Point(x, y));
				}
				var rule = new ShapeRule(
					index,
					"Зона активности",
					true,
					false,
					true,
					pointsList.ToArray(),
					true, 8, 3, false, null, null, "5 2");
				Shapes.Add(rule);
				index++;
			}
		}

		protected override void ShapesOnRemove(object sender, NotifyCollectionChangedEventArgs e)
		{
			var item = (ShapeRule)e.OldItems[0];
			Shapes.Remove(item);

			// OldStartingIndex is -1 when the collection cannot report a position, and then Times
			// is left alone.
			int index = e.OldStartingIndex;

			if (index >= 0)
				Times.RemoveAt(index);
		}

		protected override void ShapesOnAdd(object sender, NotifyCollectionChangedEventArgs e)
		{
			int index = e.NewStartingIndex;
			// A new zone starts with 60 seconds for both activity and inactivity and is inserted
			// at the same index as its shape.
			var zoneTimeData = new ZoneTimeData(_zoneCount, TimeSpan.FromMinutes(1), TimeSpan.FromMinutes(1));
			Times.Insert(index, zoneTimeData);
			_zoneCount++;
		}

		protected override void InternalApply()
		{
			if (_constructorFigure == null)
				return;
			// Restricted or non-deletable shapes never reach Detector.Areas.
			_shapes = Shapes.Where(sh => sh.CanBeDeleted && !sh.IsRestricted)
				.Select<ShapeRule, Polygon>(s =>
					{
						var polygon = new Polygon();
						polygon.Points = s.Points.Select(s => s.ToAnalyticsPoint()).ToArray();
						return polygon;
					}
				).ToList();
			Detector.Areas = _shapes.ToList();
			// Times[i] is written as the alarm times of area i, converting seconds back to
			// TimeSpan.
			int count = Times.Count;
			var pointActivity = new List<TimeSpan>();
			var pointInactivity = new List<TimeSpan>();
			for(int i = 0; i < count; i++)
			{
				var pointTime = TimeSpan.FromSeconds(Times[i].ActivityTime);
				pointActivity.Add(pointTime);
				pointInactivity.Add(TimeSpan.FromSeconds(Times[i].InactivityTime));
			}

			Detector.AreasActivityAlarmTime = pointActivity.AsReadOnly();
			Detector.AreasInactivityAlarmTime = pointInactivity.AsReadOnly();
		}

		protected override void OnParameterInitialized()
		{
			base.OnParameterInitialized();
			(ChannelInfo channel, _, ImageSize imageSize) = ((ChannelInfo, ISaveSettingsProvider, ImageSize))Parameter;
			ChannelInfo = channel;
			_shapes = Detector.Areas.ToList();
			OnParameterObjectInitialized(Detector.MinObjectSize, Detector.MaxObjectSize);
			int count = Detector.Areas.Count;
			var items = new List<ZoneTimeData>();
			// The alarm-time lists are indexed by area position, so each must hold at least
			// Areas.Count entries.
			for (int i = 0; i < count; i++)
			{
				var item = new ZoneTimeData(i, Detector.AreasActivityAlarmTime[i], Detector.AreasInactivityAlarmTime[i]);
				items.Add(item);
			}
			Times = new ObservableCollection<ZoneTimeData>(items);
			// New zones get IDs after the loaded ones.
			_zoneCount = count;
			
			InitDetectorSettings();
		}
	}


	public class ZoneTimeData: NotifyObject
	{
		private double _activityTime;
		private double _inactivityTime;
		private string _activityZoneName;
		private string _inactivityZoneName;
		private Color _color;
		private bool _activityEnabled;
		private bool _inactivityEnabled;
		private int _id;

		public int ID
		{
			get => _id;
			set => RaisePropertyChanged(ref _id, value);
		}

		public double ActivityTime
		{
			get => _activityTime;
			set
			{
				RaisePropertyChanged(ref _activityTime, value);
				// The enabled flag follows the time: any value above 0 enables it, and 0 disables
				// it. It is notified under its own property name.
				RaisePropertyChanged(ref _activityEnabled, _activityTime > 0);
				OnPropertyChanged(nameof(ActivityEnabled));
			}
		}

		public bool ActivityEnabled
		{
			get => _activityEnabled;
			private set => RaisePropertyChanged(ref _activityEnabled, value);
		}

		public double InactivityTime
		{
			get => _inactivityTime;
			set
			{
				RaisePropertyChanged(ref _inactivityTime, value);
				RaisePropertyChanged(ref _inactivityEnabled, _inactivityTime > 0);
				OnPropertyChanged(nameof(InactivityEnabled));
			}
		}

		public bool InactivityEnabled
		{
			get => _inactivityEnabled;
			private set => RaisePropertyChanged(ref _inactivityEnabled, value);
		}

		public string ActivityZoneName
		{
			get => _activityZoneName;
			set => RaisePropertyChanged(ref _activityZoneName, value);
		}

		public string InactivityZoneName
		{
			get => _inactivityZoneName;
			set => RaisePropertyChanged(ref _inactivityZoneName, value);
		}

		public Color Color
		{
			get => _color;
			set => RaisePropertyChanged(ref _color, value);
		}

		public ZoneTimeData(int index, TimeSpan activityTime, TimeSpan inactivityTime)
		{
			ID = index;
			ActivityTime = activityTime.TotalSeconds;
			InactivityTime = inactivityTime.TotalSeconds;
			ActivityZoneName = $"Зона {index}, время активности (сек)";
			InactivityZoneName = $"Зона {index}, время неактивности (сек)";
			// Colours cycle through the palette by index; for example, with a four-colour palette,
			// index 5 takes Palette[1].
			Color = MyShape.Palette[index % MyShape.Palette.Length];
		}
	}

	internal static class ReactionTimeHelper
	{
		/// <summary>
		/// Exact double matches only; 0.5 gives 10 and 300 gives 120, and any unlisted value falls
		/// back to 40, the same as for 3.
		/// </summary>
		internal static double GetReactionTimeFloat(double d)
		{
			double reactionTime = 40;
			switch (d)
			{
				case 0.1:
					reactionTime = 1;
					break;
				case 0.5:
					reactionTime = 10;
					break;
				case 1:
					reactionTime = 20;
					break;
				case 2:
					reactionTime = 30;
					break;
				case 3:
					reactionTime = 40;
					break;
				case 5:
					reactionTime = 50;
					break;
				case 10:
					reactionTime = 60;
					break;
				case 20:
					reactionTime = 70;
					break;
				case 30:
					reactionTime = 80;
					break;
				case 60:
					reactionTime = 90;
					break;
				case 120:
					reactionTime = 100;
					break;
				case 180:
					reactionTime = 110;
					break;
				case 300:
					reactionTime = 120;
					break;
			}

			return reactionTime;
		}
		/// <summary>
		/// Holds the same thirteen pairs in reverse (for example, 90 gives 60f); any unlisted value
		/// returns 0.
		/// </summary>
		internal static float GetReactionTimeSecond(double reactionTime)
		{
			float val = 0;
			switch (reactionTime)
			{
				case 1:
					val = 0.1f;
					break;
				case 10:
					val = 0.5f;
					break;
				case 20:
					val = 1f;
					break;
				case 30:
					val = 2f;
					break;
				case 40:
					val = 3f;
					break;
				case 50:
					val = 5f;
					break;
				case 60:
					val = 10f;
					break;
				case 70:
					val = 20f;
					break;
				case 80:
					val = 30f;
					break;
				case 90:
					val = 60f;
					break;
				case 100:
					val = 120f;
					break;
				case 110:
					val = 180f;
					break;
				case 120:
					val = 300f;
					break;
			}

			return val;
		}
	}
}
