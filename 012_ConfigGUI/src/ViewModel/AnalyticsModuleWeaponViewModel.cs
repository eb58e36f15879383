/*
 * Edits one channel's weapon detector settings: sensitivity, threshold, and the minimum and
 * maximum object size. Once the parameter tuple arrives, the detector's values are copied into
 * bindable properties. Sensitivity and threshold are written back on every change. Each size is
 * edited by adding a dashed rectangle to Shapes, which is bound two-way to a ConstructorFigure
 * placed in the shared plugin container. Applying reads the rectangle's size back, keeps min and
 * max consistent, and removes it; cancelling, saving and disposal also remove it. A second class
 * pairs two colors and reports each change to a callback.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Config.GUI.Helpers.Wpf;
using ConfigGUI.Model;
using ConfigGUI.Model.Data;
using ConfigGUI.View.EditChannelModules.Module;
using ConfigGUI.ViewModel.Base;
using ConfigGUI.ViewModel.EditChannelModules;
using ChannelInfo = ConfigGUI.ViewModel.EditChannelModules.ChannelInfo;
using ConfigGUI.ViewModel.EditChannelModules.Module;
using Newtonsoft.Json;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;
using RendaTra;
using DetectorSettings = TelreRex.Analytics.SDK.DetectorSettings;
using Point = System.Windows.Point;

namespace ConfigGUI.ViewModel;

public class AnalyticsModuleWeaponViewModel : HttpServiceViewModel<AnalyticsModuleWeapon, DataModel>
{
	private float _sensitivity;
	private float _threshold;
	private ImageSize _imageSize;
	private bool _isEditMaxObjectSizeMode;
	private bool _isEditMinObjectSizeMode;
	private double _maxObjWidth;
	private double _maxObjHeight;
	private double _minObjWidth;
	private double _minObjHeight;
	private ConstructorFigure _constructorFigure;
	private ISaveSettingsProvider _saveSettingsProvider;
	private bool _isDisposed;

	#region Properties

	public float Sensitivity
	{
		get => _sensitivity;
		set => RaisePropertyChanged(ref _sensitivity, value);
	}

	public float Threshold
	{
		get => _threshold;
		set => RaisePropertyChanged(ref _threshold, value);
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

	public double MaxObjWidth
	{
		get => _maxObjWidth;
		set => RaisePropertyChanged(ref _maxObjWidth, value);
	}

	public double MaxObjHeight
	{
		get => _maxObjHeight;
		set => RaisePropertyChanged(ref _maxObjHeight, value);
	}

	public double MinObjWidth
	{
		get => _minObjWidth;
		set => RaisePropertyChanged(ref _minObjWidth, value);
	}

	public double MinObjHeight
	{
		get => _minObjHeight;
		set => RaisePropertyChanged(ref _minObjHeight, value);
	}

	public CommandHandler EditMaxObjectSizeCommand { get; }
	public CommandHandler EditMinObjectSizeCommand { get; }
	public CommandHandler CancelEditMinObjectSizeCommand { get; }
	public CommandHandler ApplyEditMinObjectSizeCommand { get; }
	public CommandHandler CancelEditMaxObjectSizeCommand { get; }
	public CommandHandler ApplyEditMaxObjectSizeCommand { get; }

	public ChannelInfo ChannelInfo { get; set; }

	ContentControl PluginContainer => AnalyticsModuleCommonViewModel.PluginContainer;

	public ObservableCollection<ShapeRule> Shapes { get; set; } = [];

	/// <summary>
	/// Looks up the weapon entry on every access. First throws if the channel has no Weapon
	/// detector, and the cast requires its value to be WeaponDetectorSettings.
	/// </summary>
	WeaponDetectorSettings Detector => (WeaponDetectorSettings)ChannelInfo.AnalyticsChannel.Analytics.Detectors
		.First(d => d.Key == AnalyticsDetectorType.Weapon).Value;
	#endregion

	public AnalyticsModuleWeaponViewModel(AnalyticServiceHttp httpService) : base(httpService)
	{
		// Both edit commands are disabled while either mode is on, so only one sizing rectangle is
		// open at a time. OnPropertyChanged re-raises CanExecuteChanged for the other command when
		// a mode flag flips.
		EditMaxObjectSizeCommand = new CommandHandler(
			EditMaxObjectSize, () => !IsEditMinObjectSizeMode && !IsEditMaxObjectSizeMode);
		EditMinObjectSizeCommand = new CommandHandler(
			EditMinObjectSize, () => !IsEditMinObjectSizeMode && !IsEditMaxObjectSizeMode);
		CancelEditMinObjectSizeCommand = new CommandHandler(CancelEditMinObjectSize, null);
		CancelEditMaxObjectSizeCommand = new CommandHandler(CancelEditMaxObjectSize, null);
		ApplyEditMinObjectSizeCommand = new CommandHandler(ApplyEditMinObjectSize, null);
		ApplyEditMaxObjectSizeCommand = new CommandHandler(ApplyEditMaxObjectSize, null);
	}

	protected override void OnParameterInitialized()
	{
		base.OnParameterInitialized();

		// Parameter must be a (ChannelInfo, ISaveSettingsProvider, ImageSize) tuple in exactly
		// this order; anything else throws InvalidCastException.
		var parameter = ((ChannelInfo channelInfo, ISaveSettingsProvider saveSettingsProvider, ImageSize imageSize))Parameter;
		ChannelInfo = parameter.channelInfo;
		_saveSettingsProvider = parameter.saveSettingsProvider;
		_saveSettingsProvider.IsSaveBtnEnabled = true;

		// Detector is reached through ChannelInfo, so ChannelInfo has to be assigned before these
		// reads.
		Sensitivity = Detector.Sensitivity;
		Threshold = Detector.Threshold;
		MinObjWidth = Detector.MinSize.Width;
		MinObjHeight = Detector.MinSize.Height;
		MaxObjWidth = Detector.MaxSize.Width;
		MaxObjHeight = Detector.MaxSize.Height;

		_saveSettingsProvider.SaveSettings += SaveSettingsProviderOnSaveSettings;
		ImageSize = parameter.imageSize;
		ImageSize.SizeChanged += ImageSizeOnSizeChanged;

		// The 256×256 fallback covers an image size that is not yet known. ImageSizeOnSizeChanged
		// resizes the figure once non-zero dimensions arrive.
		_constructorFigure = new ConstructorFigure
		{
			Width = ImageSize.Width > 0 ? ImageSize.Width : 256,
			Height = ImageSize.Height > 0 ? ImageSize.Height : 256
		};
		// The Shapes binding and the collection subscription are made only when the figure raises
		// Loaded.
		_constructorFigure.Loaded += ConstructorFigureOnLoaded;
		PluginContainer.Content = _constructorFigure;
	}

	/// <summary>
	/// The flag makes repeated calls no-ops. Any exception inside the try is caught and ignored,
	/// and the steps after it do not run.
	/// </summary>
	public override void Dispose()
	{
		if(_isDisposed)
			return;
		_isDisposed = true;

		try
		{
			base.Dispose();

			// An open sizing rectangle is removed while _constructorFigure still exists, because
			// the cancel methods read its Shapes.
			if(IsEditMaxObjectSizeMode) CancelEditMaxObjectSize();
			if(IsEditMinObjectSizeMode) CancelEditMinObjectSize();

			if(_constructorFigure != null)
			{
				BindingOperations.ClearAllBindings(_constructorFigure);
				_constructorFigure.Loaded -= ConstructorFigureOnLoaded;

				if(_constructorFigure.Shapes != null)
					_constructorFigure.Shapes.CollectionChanged -= ShapesOnCollectionChanged;

				_constructorFigure = null;
			}

			Shapes.Clear();
			PluginContainer.Content = null;

			ImageSize.SizeChanged -= ImageSizeOnSizeChanged;
			_saveSettingsProvider.SaveSettings -= SaveSettingsProviderOnSaveSettings;
		}
		catch(Exception) { }
	}

	#region EventHandlers

	/// <summary>
	/// Saving while a rectangle is open discards it without writing its size to the detector.
	/// </summary>
	void SaveSettingsProviderOnSaveSettings(object sender, EventArgs eventArgs)
	{
		if(IsEditMaxObjectSizeMode) CancelEditMaxObjectSize();
		if(IsEditMinObjectSizeMode) CancelEditMinObjectSize();
	}

	void ImageSizeOnSizeChanged(object sender, EventArgs e)
	{
		// A zero width or height leaves the figure at its current size.
		if(Math.Abs(_imageSize.Width) < double.Epsilon || Math.Abs(_imageSize.Height) < double.Epsilon)
			return;

		if(_constructorFigure != null)
		{
			_constructorFigure.Width = ImageSize.Width;
			_constructorFigure.Height = ImageSize.Height;
		}
	}

	/// <summary>
	/// Only Sensitivity and Threshold go straight into the detector. Sizes reach it only through
	/// the apply methods.
	/// </summary>
	protected override void OnPropertyChanged(string propertyName = null)
	{
		base.OnPropertyChanged(propertyName);
		switch(propertyName)
		{
			case nameof(Sensitivity):
				Detector.Sensitivity = Sensitivity;
				break;
			case nameof(Threshold):
				Detector.Threshold = Threshold;
				break;
			case nameof(IsEditMinObjectSizeMode):
				EditMaxObjectSizeCommand.RaiseCanExecuteChanged();
				break;
			case nameof(IsEditMaxObjectSizeMode):
				EditMinObjectSizeCommand.RaiseCanExecuteChanged();
				break;
		}
	}

	void ConstructorFigureOnLoaded(object sender, RoutedEventArgs e)
	{
		var binding = new Binding
		{
			Mode = BindingMode.TwoWay,
			Source = this,
			Path = new PropertyPath(nameof(Shapes)),
			UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
		};
		// Binds the figure's Shapes dependency property to this view model's Shapes. The figure's
		// collection is then subscribed so that removals made in the figure are mirrored here.
		BindingOperations.SetBinding(_constructorFigure, ConstructorFigure.ShapesProperty, binding);
		_constructorFigure.Shapes.CollectionChanged += ShapesOnCollectionChanged;
	}

	void ShapesOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
	{
		switch(e.Action)
		{
			case NotifyCollectionChangedAction.Add:
				break;
			case NotifyCollectionChangedAction.Remove:
				// Only the first removed item is taken from OldItems. Add, Replace, Move and Reset
				// are ignored, and any other action throws.
				var sr = (ShapeRule)e.OldItems[0];
				Shapes.Remove(sr);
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

	#endregion

	#region Methods

	/// <summary>
	/// The sizing rectangle is found as the polygon that is restricted and not deletable. First
	/// throws if there is none, so this must run only while a rectangle is present.
	/// </summary>
	void CancelEditMaxObjectSize()
	{
		IsEditMaxObjectSizeMode = false;
		_saveSettingsProvider.IsSaveBtnEnabled = true;
		var shapeRule = _constructorFigure.Shapes.First(sh => sh.IsPolygon && sh.IsRestricted && !sh.CanBeDeleted);
		Shapes.Remove(shapeRule);
	}

	void CancelEditMinObjectSize()
	{
		IsEditMinObjectSizeMode = false;
		_saveSettingsProvider.IsSaveBtnEnabled = true;
		var shapeRule = _constructorFigure.Shapes.First(sh => sh.IsPolygon && sh.IsRestricted && !sh.CanBeDeleted);
		Shapes.Remove(shapeRule);
	}

	/// <summary>
	/// Sizes are treated as fractions of a unit square, and the rectangle is centred. For example,
	/// width 0.4 and height 0.2 give a left of 0.3 and a top of 0.4, with corners (0.3,0.4),
	/// (0.7,0.4), (0.7,0.6) and (0.3,0.6). A zero height becomes 0.1; the width gets no default.
	/// </summary>
	void EditMaxObjectSize()
	{
		IsEditMaxObjectSizeMode = true;
		_saveSettingsProvider.IsSaveBtnEnabled = false;

		if(Math.Abs(MaxObjHeight) < double.Epsilon)
		{
			MaxObjHeight = 0.1;
		}

		var leftOffset = (1 - MaxObjWidth) / 2;
		var topOffset = (1 - MaxObjHeight) / 2;

		// The new ID is one past the last shape's ID, or 0 when Shapes is empty.
		var index = Shapes.Count != 0 ? Shapes.Last().ID + 1 : 0;
		var newRule = new ShapeRule(index, "Максимальный размер оружия", true, true, false, [
			new Point(leftOffset, topOffset), new Point(leftOffset + MaxObjWidth, topOffset),
			new Point(leftOffset + MaxObjWidth, topOffset + MaxObjHeight), new Point(leftOffset, topOffset + MaxObjHeight)
		], false, 4, 4, false, null, null, "5 2");
		Shapes.Add(newRule);
	}

	void EditMinObjectSize()
	{
		IsEditMinObjectSizeMode = true;
		_saveSettingsProvider.IsSaveBtnEnabled = false;

		if(Math.Abs(MinObjHeight) < double.Epsilon)
		{
			// A zero minimum height becomes 0.05 so the rectangle has some height to drag.
			MinObjHeight = 0.05;
		}

		var leftOffset = (1 - MinObjWidth) / 2;
		var topOffset = (1 - MinObjHeight) / 2;

		var index = Shapes.Count != 0 ? Shapes.Last().ID + 1 : 0;
		var newRule = new ShapeRule(index, "Минимальный размер оружия", true, true, false, [
			new Point(leftOffset, topOffset), new Point(leftOffset + MinObjWidth, topOffset),
			new Point(leftOffset + MinObjWidth, topOffset + MinObjHeight), new Point(leftOffset, topOffset + MinObjHeight)
		], false, 4, 4, false, null, null, "5 2");
		Shapes.Add(newRule);
	}

	/// <summary>
	/// UpdateRules is called before the rectangle's restricted height and width are read back.
	/// </summary>
	void ApplyEditMaxObjectSize()
	{
		_constructorFigure.UpdateRules();
		var shapeRule = _constructorFigure.Shapes.First(sh => sh.IsPolygon && sh.IsRestricted && !sh.CanBeDeleted);
		MaxObjHeight = shapeRule.GetRestrictedHeight();
		MaxObjWidth = shapeRule.GetRestrictedWidth();
		Detector.MaxSize = GeometryHelper.ToAnalyticsSize(MaxObjWidth, MaxObjHeight);

		// Only heights are compared, and a violation copies both dimensions. For example, a new
		// max of 0.3×0.2 with a min of 0.1×0.25 turns the min into 0.3×0.2 in the properties and
		// the detector.
		if(MaxObjHeight < MinObjHeight)
		{
			MinObjHeight = MaxObjHeight;
			MinObjWidth = MaxObjWidth;
			Detector.MinSize = GeometryHelper.ToAnalyticsSize(MinObjWidth, MinObjHeight);
		}

		// Cancel then removes the rectangle, clears the mode and re-enables the save button.
		CancelEditMaxObjectSize();
	}

	void ApplyEditMinObjectSize()
	{
		_constructorFigure.UpdateRules();
		var shapeRule = _constructorFigure.Shapes.First(sh => sh.IsPolygon && sh.IsRestricted && !sh.CanBeDeleted);
		MinObjHeight = shapeRule.GetRestrictedHeight();
		MinObjWidth = shapeRule.GetRestrictedWidth();
		Detector.MinSize = GeometryHelper.ToAnalyticsSize(MinObjWidth, MinObjHeight);

		// This mirrors the max case: a min taller than the max raises the max to the min's width
		// and height.
		if(MinObjHeight > MaxObjHeight)
		{
			MaxObjHeight = MinObjHeight;
			MaxObjWidth = MinObjWidth;
			Detector.MaxSize = GeometryHelper.ToAnalyticsSize(MaxObjWidth, MaxObjHeight);
		}

		CancelEditMinObjectSize();
	}

	#endregion
}

/// <summary>
/// Holds two ColorViewModels. Every assignment to Color1 or Color2, including those made by the
/// color objects' own change callbacks, is forwarded to _onColorChanged. The constructor writes the
/// fields directly, so creating the object raises no callback.
/// </summary>
public class DoubleColorViewModel : NotifyObject
{
	ColorViewModel _color1;
	ColorViewModel _color2;
	readonly Action<DoubleColorViewModel, ColorViewModel> _onColorChanged;

	public ColorViewModel Color1
	{
		get => _color1;
		set
		{
			RaisePropertyChanged(ref _color1, value);
			// The callback runs on every set, after RaisePropertyChanged.
			_onColorChanged(this, _color1);
		}
	}

	public ColorViewModel Color2
	{
		get => _color2;
		set
		{
			RaisePropertyChanged(ref _color2, value);
			_onColorChanged(this, _color2);
		}
	}

	public ICommand RemoveCommand { get; }

	public DoubleColorViewModel(Color color1, Color color2, Action<ColorViewModel, bool> startColorPick,
		Action<ColorViewModel, bool> stopColorPick, Action<DoubleColorViewModel> remove,
		Action<DoubleColorViewModel, ColorViewModel> onColorChanged)
	{
		// The change callbacks route through the property setters, so edits made inside a
		// ColorViewModel reach _onColorChanged.
		_color1 = new ColorViewModel(color1, startColorPick, stopColorPick, null, OnColorChanged1);
		_color2 = new ColorViewModel(color2, startColorPick, stopColorPick, null, OnColorChanged2);
		_onColorChanged = onColorChanged;
		RemoveCommand = new CommandWithOneParameterHandler<DoubleColorViewModel>(remove, null);
	}

	void OnColorChanged1(ColorViewModel color)
	{
		Color1 = color;
	}

	void OnColorChanged2(ColorViewModel color)
	{
		Color2 = color;
	}
}
