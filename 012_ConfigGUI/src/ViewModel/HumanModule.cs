/*
 * Shared base for analytics modules whose detector carries minimum and maximum human sizes. The
 * sizes are read from the detector as IHumanSettings after the parameter is set. Editing places a
 * centred dashed rectangle through SetSizeEdit and shows _constructorFigure in the plugin
 * container. Applying writes both sizes through the abstract SetMinHumanSize and
 * SetMaxHumanSize(SizeF) overloads that subclasses implement. Cancelling, the base Apply and
 * Dispose end an open edit by removing the rectangle and marking every remaining shape editable.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Config.GUI.Helpers.Wpf;
using ConfigGUI.Model;
using ConfigGUI.Utils;
using ConfigGUI.ViewModel.EditChannelModules.Module;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;
using RendaTra;
using Point = System.Windows.Point;

namespace ConfigGUI.ViewModel;

public abstract class HumanModule<TView> : AnalyticsModuleBase<TView>, IHumanModule where TView : UserControl
{
	double _minHumanSizeWidth;
	double _maxHumanSizeWidth;
	double _minHumanSizeHeight;
	double _maxHumanSizeHeight;
	bool _isEditMinHumanSize;
	bool _isEditMaxHumanSize;
	bool _canEditSizes;

	public double MinHumanSizeWidth { get => _minHumanSizeWidth; set => RaisePropertyChanged(ref _minHumanSizeWidth, value); }
	public double MinHumanSizeHeight { get => _minHumanSizeHeight; set => RaisePropertyChanged(ref _minHumanSizeHeight, value); }
	public double MaxHumanSizeHeight { get => _maxHumanSizeHeight; set => RaisePropertyChanged(ref _maxHumanSizeHeight, value); }
	public double MaxHumanSizeWidth { get => _maxHumanSizeWidth; set => RaisePropertyChanged(ref _maxHumanSizeWidth, value); }

	/// <summary>
	/// Each edit flag recomputes CanEditSizes when it is set.
	/// </summary>
	public bool IsEditMaxHumanSize
	{
		get => _isEditMaxHumanSize;
		private set
		{
			RaisePropertyChanged(ref _isEditMaxHumanSize, value);
			RaiseCanEditSize();
		}
	}

	public bool IsEditMinHumanSize
	{
		get => _isEditMinHumanSize;
		private set
		{
			RaisePropertyChanged(ref _isEditMinHumanSize, value);
			RaiseCanEditSize();
		}
	}

	public bool CanEditSizes
	{
		get => _canEditSizes;
		private set => RaisePropertyChanged(ref _canEditSizes, value);
	}

	public ICommand EditMaxHumanSizeCommand { get; }
	public ICommand EditMinHumanSizeCommand { get; }
	public ICommand CancelEditMinHumanSizeCommand { get; }
	public ICommand ApplyEditMinHumanSizeCommand { get; }
	public ICommand CancelEditMaxHumanSizeCommand { get; }
	public ICommand ApplyEditMaxHumanSizeCommand { get; }

	public HumanModule(AnalyticServiceHttp httpService) : base(httpService)
	{
		// These commands have no can-execute check; CanEditSizes exposes the combined state
		// instead.
		EditMaxHumanSizeCommand = new CommandHandler(SetMaxHumanSize, null);
		EditMinHumanSizeCommand = new CommandHandler(SetMinHumanSize, null);
		CancelEditMinHumanSizeCommand = new CommandHandler(CancelEditMinHumanSize, null);
		CancelEditMaxHumanSizeCommand = new CommandHandler(CancelEditMaxHumanSize, null);
		ApplyEditMinHumanSizeCommand = new CommandHandler(ApplyEditMinHumanSize, null);
		ApplyEditMaxHumanSizeCommand = new CommandHandler(ApplyEditMaxHumanSize, null);
		// Starts CanEditSizes as true, since neither edit flag is set yet.
		RaiseCanEditSize();
	}

	protected void RaiseCanEditSize()
	{
		CanEditSizes = !IsEditMinHumanSize && !IsEditMaxHumanSize;
	}

	#region Commands

	void SetMaxHumanSize()
	{
		IsEditMaxHumanSize = true;
		SaveSettingsProvider.IsSaveBtnEnabled = false;

		// The default applies only when both dimensions are zero. With 0.2×0.2, the offsets are
		// 0.4, giving a square from (0.4,0.4) to (0.6,0.6) in the unit square.
		if(DoubleUtil.IsZero(MaxHumanSizeWidth) && DoubleUtil.IsZero(MaxHumanSizeHeight))
		{
			MaxHumanSizeWidth = 0.2f;
			MaxHumanSizeHeight = 0.2f;
		}

		var leftOffset = (1 - MaxHumanSizeWidth) / 2;
		var topOffset = (1 - MaxHumanSizeHeight) / 2;

		// The new ID is one past the last shape's ID, or 0 for an empty list.
		var index = Shapes.Count != 0 ? Shapes.Last().ID + 1 : 0;
		var newRule = new ShapeRule(index, "Максимальный размер человека", true, true, false,
			[
				new Point(leftOffset, topOffset), new Point(leftOffset + MaxHumanSizeWidth, topOffset),
				new Point(leftOffset + MaxHumanSizeWidth, topOffset + MaxHumanSizeHeight),
				new Point(leftOffset, topOffset + MaxHumanSizeHeight)
			],
			false, int.MaxValue, 3, false, null, null, "5 2");
		SetSizeEdit(newRule);
		PluginContainer.Content = _constructorFigure;
	}

	void SetMinHumanSize()
	{
		IsEditMinHumanSize = true;
		SaveSettingsProvider.IsSaveBtnEnabled = false;

		if(DoubleUtil.IsZero(MinHumanSizeWidth) && DoubleUtil.IsZero(MinHumanSizeHeight))
		{
			MinHumanSizeWidth = 0.1f;
			MinHumanSizeHeight = 0.1f;
		}

		var leftOffset = (1 - MinHumanSizeWidth) / 2;
		var topOffset = (1 - MinHumanSizeHeight) / 2;

		var index = Shapes.Count != 0 ? Shapes.Last().ID + 1 : 0;
		var newRule = new ShapeRule(index, "Минимальный размер человека", true, true, false,
			[
				new Point(leftOffset, topOffset), new Point(leftOffset + MinHumanSizeWidth, topOffset),
				new Point(leftOffset + MinHumanSizeWidth, topOffset + MinHumanSizeHeight),
				new Point(leftOffset, topOffset + MinHumanSizeHeight)
			],
			false, int.MaxValue, 3, false, null, null, "5 2");
		SetSizeEdit(newRule);
		PluginContainer.Content = _constructorFigure;
	}

	/// <summary>
	/// FirstOrDefault makes this a no-op when no sizing rectangle exists, so it can be called
	/// defensively. The apply methods use First and throw instead.
	/// </summary>
	public void CancelEditMinHumanSize()
	{
		IsEditMinHumanSize = false;
		SaveSettingsProvider.IsSaveBtnEnabled = true;
		var shapeRule = _constructorFigure.Shapes
			.FirstOrDefault(sh => sh.IsPolygon && sh.IsRestricted && !sh.CanBeDeleted);
		if(shapeRule != null)
			Shapes.Remove(shapeRule);

		// Every shape left in Shapes is made editable again.
		foreach(var shape in Shapes)
			shape.IsEditable = true;
	}

	public void CancelEditMaxHumanSize()
	{
		IsEditMaxHumanSize = false;
		SaveSettingsProvider.IsSaveBtnEnabled = true;
		var shapeRule = _constructorFigure.Shapes
			.FirstOrDefault(sh => sh.IsPolygon && sh.IsRestricted && !sh.CanBeDeleted);
		if(shapeRule != null)
			Shapes.Remove(shapeRule);

		foreach(var shape in Shapes)
			shape.IsEditable = true;
	}

	/// <summary>
	/// Reads the drawn size, then clamps each dimension separately to the max. For example, a drawn
	/// min of 0.3×0.5 with a max of 0.4×0.4 becomes 0.3×0.4. Both sizes are then sent to the
	/// subclass even though only the min changed.
	/// </summary>
	void ApplyEditMinHumanSize()
	{
		_constructorFigure.UpdateRules();
		var shapeRule = _constructorFigure.Shapes.First(sh => sh.IsPolygon && sh.IsRestricted && !sh.CanBeDeleted);
		// The float casts narrow the values to single precision before they are stored as doubles.
		MinHumanSizeWidth = (float)shapeRule.GetRestrictedWidth();
		MinHumanSizeHeight = (float)shapeRule.GetRestrictedHeight();

		MinHumanSizeWidth = Math.Min(MinHumanSizeWidth, MaxHumanSizeWidth);
		MinHumanSizeHeight = Math.Min(MinHumanSizeHeight, MaxHumanSizeHeight);

		SetMaxHumanSize(GeometryHelper.ToAnalyticsSize(MaxHumanSizeWidth, MaxHumanSizeHeight));
		SetMinHumanSize(GeometryHelper.ToAnalyticsSize(MinHumanSizeWidth, MinHumanSizeHeight));
		CancelEditMinHumanSize();
	}

	/// <summary>
	/// The drawn size becomes the max as is, and the min is shrunk per dimension to fit inside it.
	/// </summary>
	void ApplyEditMaxHumanSize()
	{
		_constructorFigure.UpdateRules();

		var shapeRule = _constructorFigure.Shapes.First(sh => sh.IsPolygon && sh.IsRestricted && !sh.CanBeDeleted);
		MaxHumanSizeWidth = (float)shapeRule.GetRestrictedWidth();
		MaxHumanSizeHeight = (float)shapeRule.GetRestrictedHeight();

		MinHumanSizeWidth = Math.Min(MinHumanSizeWidth, MaxHumanSizeWidth);
		MinHumanSizeHeight = Math.Min(MinHumanSizeHeight, MaxHumanSizeHeight);

		SetMaxHumanSize(GeometryHelper.ToAnalyticsSize(MaxHumanSizeWidth, MaxHumanSizeHeight));
		SetMinHumanSize(GeometryHelper.ToAnalyticsSize(MinHumanSizeWidth, MinHumanSizeHeight));
		CancelEditMaxHumanSize();
	}

	#endregion

	protected abstract void SetMinHumanSize(SizeF value);
	protected abstract void SetMaxHumanSize(SizeF value);

	/// <summary>
	/// Returns early when the figure was never created. Otherwise any open edit is cancelled
	/// without being applied.
	/// </summary>
	protected override void Apply()
	{
		base.Apply();

		if(_constructorFigure is null)
			return;

		if(IsEditMaxHumanSize) CancelEditMaxHumanSize();
		if(IsEditMinHumanSize) CancelEditMinHumanSize();
	}

	public override void Dispose()
	{
		base.Dispose();

		if(IsEditMaxHumanSize) CancelEditMaxHumanSize();
		if(IsEditMinHumanSize) CancelEditMinHumanSize();
	}

	/// <summary>
	/// Detector must implement IHumanSettings; otherwise the casts throw.
	/// </summary>
	protected override void OnParameterInitialized()
	{
		base.OnParameterInitialized();

		MinHumanSizeHeight = ((IHumanSettings)Detector).MinHumanSize.Height;
		MinHumanSizeWidth = ((IHumanSettings)Detector).MinHumanSize.Width;
		MaxHumanSizeHeight = ((IHumanSettings)Detector).MaxHumanSize.Height;
		MaxHumanSizeWidth = ((IHumanSettings)Detector).MaxHumanSize.Width;
	}
}
