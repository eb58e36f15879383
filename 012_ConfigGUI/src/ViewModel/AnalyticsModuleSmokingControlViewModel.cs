/*
 * Edits the smoking-control detector of one channel. Sensitivity and the three detection
 * checkboxes are copied from the detector on initialization and written back through
 * OnPropertyChanged. Minimum and maximum face sizes are edited by drawing a dashed ellipse rule on
 * a FaceEllipse figure placed in the shared plugin container. An edit command adds the rule to
 * Shapes, which reaches the figure through a one-way binding made when the figure loads. Apply
 * reads the drawn rule, stores the relative sizes in the detector and then cancels, which removes
 * the rule and re-enables Save. Save is disabled while a size edit is open or while every checkbox
 * is off.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Config.GUI.Helpers.Wpf;
using ConfigGUI.Model;
using ConfigGUI.Model.Data;
using ConfigGUI.Resources.Controls;
using ConfigGUI.View.EditChannelModules.Module;
using ConfigGUI.ViewModel.Base;
using ConfigGUI.ViewModel.EditChannelModules;
using ChannelInfo = ConfigGUI.ViewModel.EditChannelModules.ChannelInfo;
using ConfigGUI.ViewModel.EditChannelModules.Module;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;

namespace ConfigGUI.ViewModel
{
	public sealed class AnalyticsModuleSmokingControlViewModel : HttpServiceViewModel<AnalyticsModuleSmokingControl, DataModel>
	{
		public float Sensitivity
		{
			get => _sensitivity;
			set => RaisePropertyChanged(ref _sensitivity, value);
		}

		public bool UseFaces
		{
			get => _useFaces;
			set => RaisePropertyChanged(ref _useFaces, value);
		}

		public bool UseProfiles
		{
			get => _useProfiles;
			set => RaisePropertyChanged(ref _useProfiles, value);
		}

		public bool UseHands
		{
			get => _useHands;
			set => RaisePropertyChanged(ref _useHands, value);
		}

		public ImageSize ImageSize
		{
			get => _imageSize;
			set => RaisePropertyChanged(ref _imageSize, value);
		}

		public bool IsEditMinObjectSizeMode
		{
			get => _isEditMinObjectSizeMode;
			set => RaisePropertyChanged(ref _isEditMinObjectSizeMode, value);
		}

		public bool IsEditMaxObjectSizeMode
		{
			get => _isEditMaxObjectSizeMode;
			set => RaisePropertyChanged(ref _isEditMaxObjectSizeMode, value);
		}

		public double MaxFaceSize
		{
			get => _maxFaceSize;
			set => RaisePropertyChanged(ref _maxFaceSize, value);
		}

		public double MinFaceSize
		{
			get => _minFaceSize;
			set => RaisePropertyChanged(ref _minFaceSize, value);
		}

		public CommandHandler EditMaxObjectSizeCommand { get; }

		public CommandHandler EditMinObjectSizeCommand { get; }

		public CommandHandler CancelEditMinObjectSizeCommand { get; }

		public CommandHandler ApplyEditMinObjectSizeCommand { get; }

		public CommandHandler CancelEditMaxObjectSizeCommand { get; }

		public CommandHandler ApplyEditMaxObjectSizeCommand { get; }

		public ChannelInfo ChannelInfo { get; set; }

		/// <summary>
		/// Rules handed to the FaceEllipse through the one-way binding set up in
		/// ConstructorFigureOnLoaded; size edits add their ellipse rule here, and the cancel
		/// methods remove it.
		/// </summary>
		public ObservableCollection<RendaTra.ShapeRule> Shapes { get; set; } = [];

		private ContentControl PluginContainer => AnalyticsModuleCommonViewModel.PluginContainer;

		/// <summary>
		/// Looked up again on every access from the channel's detector collection; it needs
		/// ChannelInfo to be set, and First throws if the channel has no SmokingControl entry.
		/// </summary>
		private SmokingControlDetectorSettings Detector =>
			(SmokingControlDetectorSettings)ChannelInfo.AnalyticsChannel.Analytics.Detectors.First(d => d.Key == AnalyticsDetectorType.SmokingControl).Value;

		private float _sensitivity;
		private bool _useFaces;
		private bool _useProfiles;
		private bool _useHands;
		private ImageSize _imageSize;
		private bool _isEditMinObjectSizeMode;
		private bool _isEditMaxObjectSizeMode;
		private double _maxFaceSize;
		private double _minFaceSize;
		/// <summary>
		/// Figure on which face-size ellipses are drawn; created in OnParameterInitialized and set
		/// to null in Dispose.
		/// </summary>
		private FaceEllipse _constructorFigure;
		private ISaveSettingsProvider _saveSettingsProvider;

		public AnalyticsModuleSmokingControlViewModel(AnalyticServiceHttp httpService)
			: base(httpService)
		{
			// Both edit commands share one CanExecute, so no edit can start while a min or max
			// edit is open; OnPropertyChanged re-raises CanExecuteChanged for the opposite command
			// when a mode flips.
			EditMaxObjectSizeCommand = new CommandHandler(() => EditMaxObjectSize(), () => !IsEditMinObjectSizeMode && !IsEditMaxObjectSizeMode);
			EditMinObjectSizeCommand = new CommandHandler(() => EditMinObjectSize(), () => !IsEditMinObjectSizeMode && !IsEditMaxObjectSizeMode);
			CancelEditMinObjectSizeCommand = new CommandHandler(() => CancelEditMinObjectSize());
			CancelEditMaxObjectSizeCommand = new CommandHandler(() => CancelEditMaxObjectSize());
			ApplyEditMinObjectSizeCommand = new CommandHandler(() => ApplyEditMinObjectSize());
			ApplyEditMaxObjectSizeCommand = new CommandHandler(() => ApplyEditMaxObjectSize());
		}

		protected override void OnParameterInitialized()
		{
			base.OnParameterInitialized();
			// Parameter must be exactly this tuple type or the cast throws. _saveSettingsProvider
			// is assigned before the checkbox values are copied because setting UseFaces and the
			// other flags runs Validate, and a change of IsNoOneAnalyzerEnabled writes to the
			// provider.
			var parameter = ((ChannelInfo, ISaveSettingsProvider, ImageSize))Parameter;
			ChannelInfo = parameter.Item1;
			_saveSettingsProvider = parameter.Item2;
			Sensitivity = Detector.Sensitivity;
			UseFaces = Detector.UseFaces;
			UseProfiles = Detector.UseProfiles;
			UseHands = Detector.UseHands;
			// Only the heights of the stored sizes are kept here; widths are recomputed from the
			// image aspect ratio on apply.
			MinFaceSize = Detector.MinFaceSize.Height;
			MaxFaceSize = Detector.MaxFaceSize.Height;
			Validate();
			// The IsNoOneAnalyzerEnabled setter only reacts when the value changes, so a first
			// value of false never reaches the provider; this line sets the Save state explicitly.
			_saveSettingsProvider.IsSaveBtnEnabled = !IsNoOneAnalyzerEnabled;
			_saveSettingsProvider.SaveSettings += SaveSettingsProviderOnSaveSettings;
			ImageSize = parameter.Item3;
			ImageSize.SizeChanged += ImageSizeOnSizeChanged;
			// A zero or negative dimension falls back to 256, so the figure never starts
			// empty-sized; ImageSizeOnSizeChanged resizes it once ImageSize reports a non-zero
			// size.
			_constructorFigure = new FaceEllipse
			{
				Width = ImageSize.Width > 0 ? ImageSize.Width : 256,
				Height = ImageSize.Height > 0 ? ImageSize.Height : 256
			};
			_constructorFigure.Loaded += ConstructorFigureOnLoaded;
			PluginContainer.Content = _constructorFigure;
		}

		private bool _isDisposed;
		
		/// <summary>
		/// Runs once because of _isDisposed. Open edits are cancelled before _constructorFigure is
		/// cleared, since cancelling searches the figure's Shapes. Any exception is swallowed, and
		/// every step after the failing one is skipped.
		/// </summary>
		public override void Dispose()
		{
			if (_isDisposed) return;
			_isDisposed = true;
			
			try
			{
				base.Dispose();
				
				if (IsEditMaxObjectSizeMode) CancelEditMaxObjectSize();
				if (IsEditMinObjectSizeMode) CancelEditMinObjectSize();
				if (_constructorFigure != null)
				{
					BindingOperations.ClearAllBindings(_constructorFigure);
					_constructorFigure.Loaded -= ConstructorFigureOnLoaded;
					if (_constructorFigure!.Shapes != null) _constructorFigure.Shapes.CollectionChanged -= ShapesOnCollectionChanged2;
					_constructorFigure = null;
				}

				Shapes.Clear();
				PluginContainer.Content = null;
				ImageSize.SizeChanged -= ImageSizeOnSizeChanged;
				_saveSettingsProvider.SaveSettings -= SaveSettingsProviderOnSaveSettings;
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Before settings are saved, an open size edit is discarded rather than applied: the
		/// detector keeps its previous face size and the temporary rule is removed.
		/// </summary>
		private void SaveSettingsProviderOnSaveSettings(object sender, EventArgs eventArgs)
		{
			if (IsEditMaxObjectSizeMode) CancelEditMaxObjectSize();
			if (IsEditMinObjectSizeMode) CancelEditMinObjectSize();
		}

		private void ImageSizeOnSizeChanged(object sender, EventArgs e)
		{
			// Если сменили размер окна, то нужно пересоздать объекты. Меняем размеры холста, а все объекты в нём сами должны пересоздаться
			if (Math.Abs(_imageSize.Width) < double.Epsilon || Math.Abs(_imageSize.Height) < double.Epsilon) return;
			if (_constructorFigure != null)
			{
				_constructorFigure.Width = ImageSize.Width;
				_constructorFigure.Height = ImageSize.Height;
			}
		}

		protected override void OnPropertyChanged(string propertyName = null)
		{
			base.OnPropertyChanged(propertyName);
			// Each checkbox change is copied to the detector, then Validate recomputes
			// IsNoOneAnalyzerEnabled. When all three are off, the detector is forced to keep faces
			// on while UseFaces stays false. For example, unchecking hands with faces and profiles
			// already off leaves Detector.UseFaces true and disables Save through the
			// IsNoOneAnalyzerEnabled case.
			switch (propertyName)
			{
				case nameof(Sensitivity):
					Detector.Sensitivity = Sensitivity;
					break;
				case nameof(UseFaces):
					Detector.UseFaces = UseFaces;
					Validate();
					if (IsNoOneAnalyzerEnabled) Detector.UseFaces = true;
					break;
				case nameof(UseProfiles):
					Detector.UseProfiles = UseProfiles;
					Validate();
					if (IsNoOneAnalyzerEnabled) Detector.UseFaces = true;
					break;
				case nameof(UseHands):
					Detector.UseHands = UseHands;
					Validate();
					if (IsNoOneAnalyzerEnabled) Detector.UseFaces = true;
					break;
				case nameof(IsEditMinObjectSizeMode):
					EditMaxObjectSizeCommand.RaiseCanExecuteChanged();
					break;
				case nameof(IsEditMaxObjectSizeMode):
					EditMinObjectSizeCommand.RaiseCanExecuteChanged();
					break;
				case nameof(IsNoOneAnalyzerEnabled):
					_saveSettingsProvider.IsSaveBtnEnabled = !IsNoOneAnalyzerEnabled;
					break;
			}
		}

		private void ConstructorFigureOnLoaded(object sender, RoutedEventArgs e)
		{
			// One-way binding from this object's Shapes to the figure's ShapesProperty; Dispose
			// removes it with ClearAllBindings.
			Binding binding = new Binding
			{
				Mode = BindingMode.OneWay,
				Source = this,
				Path = new PropertyPath(nameof(Shapes)),
				UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
			};
			BindingOperations.SetBinding(_constructorFigure, FaceEllipse.ShapesProperty, binding);
			// Subscribed after SetBinding so the handler is attached to the collection the figure
			// holds once bound; Dispose unsubscribes it.
			_constructorFigure!.Shapes.CollectionChanged += ShapesOnCollectionChanged2;
		}

		/// <summary>
		/// Mirrors removals on the figure's collection into Shapes, handling only the first removed
		/// item; other known actions are ignored, and an undefined action value throws.
		/// </summary>
		private void ShapesOnCollectionChanged2(object sender, NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
					case NotifyCollectionChangedAction.Add:
						break;
					case NotifyCollectionChangedAction.Remove:
						var sh = (RendaTra.ShapeRule)e.OldItems![0];
						Shapes.Remove(sh);
					break;
				case NotifyCollectionChangedAction.Replace:
						break;
					case NotifyCollectionChangedAction.Move:
						break;
					case NotifyCollectionChangedAction.Reset:
						break;
					default:
						throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Ends the max edit and re-enables Save. First throws if no restricted, non-deletable
		/// polygon is present, so this must only run while an edit rule exists.
		/// </summary>
		private void CancelEditMaxObjectSize()
		{
			IsEditMaxObjectSizeMode = false;
			_saveSettingsProvider.IsSaveBtnEnabled = true;
			var edit = _constructorFigure!.Shapes.First(sh => sh.IsPolygon && sh.IsRestricted && !sh.CanBeDeleted);
			Shapes.Remove(edit);
		}

		/// <summary>
		/// Same removal as CancelEditMaxObjectSize. The predicate does not tell the min rule from
		/// the max rule; only one edit can be open at a time.
		/// </summary>
		private void CancelEditMinObjectSize()
		{
			IsEditMinObjectSizeMode = false;
			_saveSettingsProvider.IsSaveBtnEnabled = true;
			var edit = _constructorFigure!.Shapes.First(sh => sh.IsPolygon && sh.IsRestricted && !sh.CanBeDeleted);
			Shapes.Remove(edit);
		}

		private void EditMaxObjectSize()
		{
			IsEditMaxObjectSizeMode = true;
			_saveSettingsProvider.IsSaveBtnEnabled = false;
			// A zero size would give a point-sized rule, so the edit starts from 0.1.
			if (Math.Abs(MaxFaceSize) < double.Epsilon)
			{
				MaxFaceSize = 0.1;
			}

			// Both branches equal 0.5 − size/2, placing the second point half the size above the
			// centre (0.5, 0.5). For example, a size of 0.3 gives top 0.35, an offset of 0.15.
			var top = MaxFaceSize > 0.5 ? (1d - MaxFaceSize) / 2 : 0.5 - MaxFaceSize / 2;
			var rule = new RendaTra.ShapeRule(
				0,
				"Максимальный размер лица",
				true,
				true,
				false,
				[
					new Point(0.5, 0.5),
					new Point(0.5, top)
				],
				false,
				int.MaxValue,
				3,
				false,
				null,
				null,
				"5 2"
			)
			{
				IsEllipse = true
			};
			Shapes.Add(rule);
		}
		private void EditMinObjectSize()
		{
			IsEditMinObjectSizeMode = true;
			_saveSettingsProvider.IsSaveBtnEnabled = false;
			if (Math.Abs(MinFaceSize) < double.Epsilon)
			{
				// The minimum defaults to 0.05, half the default maximum.
				MinFaceSize = 0.05;
			} 
			
			var top = MinFaceSize > 0.5 ? (1d - MinFaceSize) / 2 : 0.5 - MinFaceSize / 2;
			var rule = new RendaTra.ShapeRule(
				1,
				"Минимальный размер лица",
				true,
				true,
				false,
				[
					new Point(0.5, 0.5),
					new Point(0.5, top)
				],
				false,
				int.MaxValue,
				3,
				false,
				null,
				null,
				"5 2"
			)
			{
				IsEllipse = true
			};
			Shapes.Add(rule);
		}
		private void ApplyEditMaxObjectSize()
		{
			// The drawn size becomes the maximum, and the minimum is lowered to it if larger,
			// keeping min ≤ max.
			MaxFaceSize = GetRelativeSize();
			MinFaceSize = Math.Min(MinFaceSize, MaxFaceSize);
			// Width is derived from height and aspect ratio. A 1920×1080 image has a ratio of
			// about 1.78, so a height of 0.4 gives a width of about 0.225, capped at 1. A zero
			// height, or a ratio that is zero or negative, falls back to 1.
			var whRatio = Math.Abs(ImageSize.Height) < double.Epsilon ? 1 : ImageSize.Width / ImageSize.Height;
			var faceWidth = whRatio < double.Epsilon? 1 : Math.Min(1, MaxFaceSize/whRatio); 		
			Detector.MaxFaceSize = GeometryHelper.ToAnalyticsSize(faceWidth, MaxFaceSize);
			// The detector's minimum is replaced only when its height exceeds the new maximum; it
			// then takes the maximum's size.
			if (Detector.MinFaceSize.Height > MaxFaceSize) Detector.MinFaceSize = GeometryHelper.ToAnalyticsSize(faceWidth, MaxFaceSize);
			// The values are already stored, so cancelling only removes the rule, ends the mode
			// and re-enables Save.
			CancelEditMaxObjectSize();
		}
		private void ApplyEditMinObjectSize()
		{
			// Mirror of ApplyEditMaxObjectSize: the maximum is raised to the new minimum if
			// smaller. The detector's maximum is replaced with the minimum's size when its height
			// falls below the new minimum.
			MinFaceSize = GetRelativeSize();
			MaxFaceSize = Math.Max(MinFaceSize, MaxFaceSize);
			
			var whRatio = Math.Abs(ImageSize.Height) < double.Epsilon ? 1 : ImageSize.Width / ImageSize.Height;
			var faceWidth = whRatio < double.Epsilon? 1 : Math.Min(1, MinFaceSize/whRatio); 		
			Detector.MinFaceSize = GeometryHelper.ToAnalyticsSize(faceWidth, MinFaceSize);
			if (Detector.MaxFaceSize.Height < MinFaceSize) Detector.MaxFaceSize = GeometryHelper.ToAnalyticsSize(faceWidth, MinFaceSize);
			CancelEditMinObjectSize();
		}

		/// <summary>
		/// Reads the rule at index 0 after UpdateRules, which assumes the edit rule is the figure's
		/// first shape; its first two points go to GeometryHelper.GetRelativeSize.
		/// </summary>
		private float GetRelativeSize()
		{
			_constructorFigure.UpdateRules();
			var rule = _constructorFigure.Shapes[0];
			return GeometryHelper.GetRelativeSize(rule.Points[0], rule.Points[1]);
		}
		/// <summary>
		/// The flag is true only when all three detection sources are unchecked.
		/// </summary>
		private void Validate()
		{
			IsNoOneAnalyzerEnabled = !UseFaces && !UseProfiles && !UseHands;
		}

		private bool _isNoOneAnalyzerEnabled;
		public bool IsNoOneAnalyzerEnabled
		{
			get => _isNoOneAnalyzerEnabled;
			set
			{
				if (_isNoOneAnalyzerEnabled == value) return;
				_isNoOneAnalyzerEnabled = value;
				OnPropertyChanged(nameof(IsNoOneAnalyzerEnabled));
			}
		}
	}
}
