/*
 * Edits the speed detector of one channel on top of ObjectedAnalyticsModuleBase, which supplies
 * the channel, the shape collection, the figure and the object-size handling. Toggles for minimum
 * speed, maximum speed and wrong direction, the speed values, the direction vector and the object
 * classes are written to the detector through OnPropertyChanged. While _isInitialize is set during
 * OnParameterInitialized, values flow only from the detector into this object. Speeds are kept in
 * metres per second and mirrored in kilometres per hour, each side recomputing the other. The
 * wrong direction is a dashed vector shape whose start and offset become CenterPoint and
 * WrongDirection.
 */
using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Linq;
using System.Windows;
using ConfigGUI.Model;
using ConfigGUI.View.EditChannelModules.Module;
using ConfigGUI.ViewModel.EditChannelModules.Module;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;
using RendaTra;
using Point = System.Windows.Point;

namespace ConfigGUI.ViewModel
{
	public sealed class AnalyticsModuleSpeedViewModel : ObjectedAnalyticsModuleBase<AnalyticsModuleSpeed>
	{
		/// <summary>
		/// Cast of the channel's Speed detector entry, looked up on each access; First throws if
		/// the channel has none.
		/// </summary>
		public override SpeedDetectorSettings Detector =>
			(SpeedDetectorSettings)ChannelInfo.AnalyticsChannel.Analytics.Detectors.First(d => d.Key == AnalyticsDetectorType.Speed).Value;

		public bool IsEditMinSpeed
		{
			get => _isEditMinSpeed;
			set => RaisePropertyChanged(ref _isEditMinSpeed, value);
		}

		public bool IsEditMaxSpeed
		{
			get => _isEditMaxSpeed;
			set => RaisePropertyChanged(ref _isEditMaxSpeed, value);
		}

		public bool IsEditDirection
		{
			get => _isEditDirection;
			set => RaisePropertyChanged(ref _isEditDirection, value);
		}

		public float MaxSpeedKilometersPerHour
		{
			get => _maxSpeedKilometersPerHour;
			set => RaisePropertyChanged(ref _maxSpeedKilometersPerHour, value);
		}

		public float MinSpeedKilometersPerHour
		{
			get => _minSpeedKilometersPerHour;
			set => RaisePropertyChanged(ref _minSpeedKilometersPerHour, value);
		}

		public float MinSpeed
		{
			get => _minSpeed;
			set => RaisePropertyChanged(ref _minSpeed, value);
		}

		public float MaxSpeed
		{
			get => _maxSpeed;
			set => RaisePropertyChanged(ref _maxSpeed, value);
		}

		private PointF WrongDirection
		{
			get => _wrongDirection;
			set => RaisePropertyChanged(ref _wrongDirection, value);
		}

		private PointF CenterPoint
		{
			get => _centerPoint;
			set => RaisePropertyChanged(ref _centerPoint, value);
		}

		private RendaTra.ShapeRule DirectionShape
		{
			get => _directionShape;
			set => RaisePropertyChanged(ref _directionShape, value);
		}

		public bool IsNeuroTrackingEnabled
		{
			get => _isNeuroTrackingEnabled;
			set => RaisePropertyChanged(ref _isNeuroTrackingEnabled, value);
		}

		public ObjectClassType Classes
		{
			get => _classes;
			set => RaisePropertyChanged(ref _classes, value);
		}

		public AnalyticsModuleSpeedViewModel(AnalyticServiceHttp httpService)
			: base(httpService)
		{
		}

		protected override void OnPropertyChanged(string propertyName = null)
		{
			base.OnPropertyChanged(propertyName);
			
			try
			{
				// While _isInitialize is set, nothing is written to the detector and the km/h
				// values are not derived, so loading cannot overwrite stored settings.
				if (!_isInitialize)
				{
					switch (propertyName)
					{
						// EditMinSpeed runs whether the toggle was turned on or off, reloading the
						// value from the detector and substituting a default when it is zero.
						case nameof(IsEditMinSpeed):
							Detector.DetectMinSpeed = IsEditMinSpeed;
							EditMinSpeed();
							break;
						case nameof(IsEditMaxSpeed):
							Detector.DetectMaxSpeed = IsEditMaxSpeed;
							EditMaxSpeed();
							break;
						case nameof(IsEditDirection):
							Detector.DetectDirection = IsEditDirection;
							if (IsEditDirection) AddWrongDirection();
							else RemoveWrongDirection();
							break;
						// MaxSpeed (m/s) and MaxSpeedKilometersPerHour feed each other. For
						// example, a km/h edit of 36 sets MaxSpeed to 10, and that case stores 10
						// in the detector and recomputes 36 km/h.
						case nameof(MaxSpeed):
							Detector.MaxSpeed = MaxSpeed;
							MaxSpeedKilometersPerHour = ConvertMetersPerSecondToKilometersPerHour(MaxSpeed);
							break;
						case nameof(MinSpeed):
							Detector.MinSpeed = MinSpeed;
							MinSpeedKilometersPerHour = ConvertMetersPerSecondToKilometersPerHour(MinSpeed);
							break;
						case nameof(MaxSpeedKilometersPerHour):
							MaxSpeed = ConvertKilometersPerHourToMetersPerSecond(MaxSpeedKilometersPerHour);
							break;
						case nameof(MinSpeedKilometersPerHour):
							MinSpeed = ConvertKilometersPerHourToMetersPerSecond(MinSpeedKilometersPerHour);
							break;
						case nameof(WrongDirection):
							Detector.WrongDirection = WrongDirection;
							break;
						case nameof(CenterPoint):
							Detector.CenterPoint = CenterPoint;
							break;
						case nameof(Classes):
							Detector.Classes = Classes;
							break;
					}
				}
			}
			catch (Exception e)
			{
				// The exception is written to the console and rethrown unchanged.
				Console.WriteLine(e);
				throw;
			}
		}

		protected override void OnParameterInitialized()
		{
			base.OnParameterInitialized();
			IsNeuroTrackingEnabled = ChannelInfo.AnalyticsChannel.Analytics.Analyse.NeuroTracking;
			// Classes is set before _isInitialize, so this value does reach the detector: with
			// neuro tracking off, Detector.Classes becomes Unknown.
			Classes = IsNeuroTrackingEnabled ? Detector.Classes : ObjectClassType.Unknown;
			_isInitialize = true;
			// Under the flag the toggles are set without writing back, AddWrongDirection takes its
			// rebuild-from-detector branch, and the speed helpers only copy values.
			IsEditDirection = Detector.DetectDirection;
			if (IsEditDirection) AddWrongDirection();
			IsEditMaxSpeed = Detector.DetectMaxSpeed;
			if (IsEditMaxSpeed) EditMaxSpeed();
			IsEditMinSpeed = Detector.DetectMinSpeed;
			if (IsEditMinSpeed) EditMinSpeed();
			OnParameterObjectInitialized(Detector.MinObjectSize, Detector.MaxObjectSize);
			// The MinSpeed and MaxSpeed cases are suppressed during initialization, so km/h is set
			// here. With a limit off, its speed stays 0 and so does its km/h value.
			MinSpeedKilometersPerHour = ConvertMetersPerSecondToKilometersPerHour(MinSpeed);
			MaxSpeedKilometersPerHour = ConvertMetersPerSecondToKilometersPerHour(MaxSpeed);
			_isInitialize = false;
		}

		protected override void ShapesOnRemove(object sender, NotifyCollectionChangedEventArgs e)
		{
			base.ShapesOnRemove(sender, e);
			var sh = (ShapeRule)e.OldItems![0];
			Shapes.Remove(sh);
		}

		/// <summary>
		/// The base computes the sizes from its rules; these overrides only store them in the
		/// detector.
		/// </summary>
		protected override void SetMinSize() => Detector.MinObjectSize = GetMinSize();
		protected override void SetMaxSize() => Detector.MaxObjectSize = GetMaxSize();

		protected override void InternalApply()
		{
			// Takes the first shape that is not a polygon, not deletable and not restricted. Its
			// vector becomes WrongDirection and its start point becomes CenterPoint, which
			// OnPropertyChanged copies to the detector. Without such a shape, both reset to
			// PointF.Empty.
			var rules = Shapes.Where(s => !s.IsPolygon && !s.CanBeDeleted && !s.IsRestricted).ToArray();
			if (rules.Length != 0)
			{
				var directRule = rules[0];
				var direction = directRule.GetVector();
				WrongDirection = GeometryHelper.ToAnalyticsPoint(direction);
				CenterPoint = GeometryHelper.ToAnalyticsPoint(directRule.Points[0]);
			}
			else
			{
				WrongDirection = PointF.Empty;
				CenterPoint = PointF.Empty;
			}
		}

		private void RemoveWrongDirection()
		{
			// Does nothing while _constructorFigure is null, leaving the detector's direction
			// values untouched.
			if (_constructorFigure == null) return;
			Shapes.Remove(DirectionShape);
			WrongDirection = PointF.Empty;
			CenterPoint = PointF.Empty;
		}

		private void AddWrongDirection()
		{
			if (_constructorFigure == null) return;
			// A user toggle creates a default vector; during initialization the stored vector is
			// rebuilt instead.
			if (!_isInitialize)
			{
				double center = 0.5; //center по y
				// With the centre at 0.5 the radius is 0.25, so the default vector runs from
				// (0.25, 0.5) to (0.75, 0.5), a horizontal arrow across the middle half at
				// mid-height.
				double radius = (1d - center) / 2;
				// IDs continue from the last shape's ID, or start at 0 for an empty collection.
				int newId = Shapes.Count != 0 ? Shapes.Last().ID + 1 : 0;
				var sh = new ShapeRule(newId, "Вектор направления", false, false, false, [
					new Point(radius, center),
					new Point(radius + center, center)
				], false, 2, 3, false, null, null, "5 2")
				{
					LineType = LineType.Vector
				};
				Shapes.Add(sh);
				DirectionShape = sh;
				var direction = sh.GetVector();
				WrongDirection = GeometryHelper.ToAnalyticsPoint(direction);
				Detector.WrongDirection = WrongDirection; //если пользователь не менял направление (потому что только что создали), то после загрузки сохраняем текущее
			}
			else
			{
				int newId = Shapes.Count != 0 ? Shapes.Last().ID + 1 : 0;
				// The end point is CenterPoint plus WrongDirection because the detector stores the
				// direction as an offset from the centre, not as an absolute point.
				var sh = new ShapeRule(newId, "Вектор направления", false, false, false, [
					new Point(Detector.CenterPoint.X, Detector.CenterPoint.Y),
					new Point(Detector.WrongDirection.X + Detector.CenterPoint.X, Detector.WrongDirection.Y + Detector.CenterPoint.Y)
				], false, 2, 3, false, null, null, "5 2")
				{
					LineType = LineType.Vector
				};
				Shapes.Add(sh);
				DirectionShape = sh;
				
				//direction is VECTOR for detector!
				WrongDirection = Detector.WrongDirection;
				CenterPoint = Detector.CenterPoint;
			}
		}

		private void EditMaxSpeed()
		{
			MaxSpeed = Detector.MaxSpeed;
			// Math.Abs(x) <= 0 holds only for zero, so a stored 0 becomes the default 5 m/s (18
			// km/h); negative values are kept.
			if (Math.Abs(MaxSpeed) <= 0)
				MaxSpeed = 5;
		}

		private void EditMinSpeed()
		{
			MinSpeed = Detector.MinSpeed;
			// The minimum defaults to 1 m/s (3.6 km/h) under the same zero rule.
			if (Math.Abs(MinSpeed) <= 0)
				MinSpeed = 1;
		}

		private static float ConvertKilometersPerHourToMetersPerSecond(float kilometersPerHourSpeed)
		{
			// 36 km/h × 1000 / 3600 = 10 m/s; the reverse conversion gives 10 × 3600 / 1000 = 36.
			return kilometersPerHourSpeed * MetersInKilometer / SecondsInHour;
		}

		private static float ConvertMetersPerSecondToKilometersPerHour(float metersPerSecondSpeed)
		{
			return metersPerSecondSpeed * SecondsInHour / MetersInKilometer;
		}

		private const float MetersInKilometer = 1000f;
		private const float SecondsInHour = 3600f;
		private bool _isInitialize;
		private bool _isEditMinSpeed;
		private bool _isEditMaxSpeed;
		private bool _isEditDirection;
		private float _maxSpeedKilometersPerHour;
		private float _minSpeedKilometersPerHour;
		private float _minSpeed;
		private float _maxSpeed;
		private PointF _wrongDirection;
		private PointF _centerPoint;
		private RendaTra.ShapeRule _directionShape;
		private bool _isNeuroTrackingEnabled;
		private ObjectClassType _classes;
	}
}
