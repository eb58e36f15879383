/*
 * Holds one colour-and-shape entry with optional minimum and maximum limits and an optional
 * weight. The constructor assigns fields directly, so no callbacks fire while the object is built.
 * After that, Color, Shape, Limit, MinLimit, MaxLimit and Weight call onColorChanged only when
 * RaisePropertyChanged reports a real change. Colour picking and removal are handed to the actions
 * passed in, and Update controls whether removal is allowed.
 */
using System.Windows.Input;
using System.Windows.Media;
using Config.GUI.Helpers.Wpf;
using ConfigGUI.Model.Data;
using JetBrains.Annotations;
using TelreRex.Analytics.SDK;
using Color = System.Drawing.Color;
using MediaColor = System.Windows.Media.Color;
using Shape = TelreRex.Analytics.SDK.Shape;

namespace ConfigGUI.ViewModel.EditChannelModules.Module;

public class ColorShapeViewModel : NotifyObject
{
    public MediaColor Color
    {
        get => _color;
        set
        {
            if (RaisePropertyChanged(ref _color, value))
                _onColorChanged?.Invoke(this);
        }
    }

    public ShapeFigure Shape
    {
        get => _shape;
        set
        {
            if (RaisePropertyChanged(ref _shape, value))
                _onColorChanged?.Invoke(this);
        }
    }

    public DataLimits Limit
    {
        get => _limit;
        set
        {
            if (RaisePropertyChanged(ref _limit, value))
                _onColorChanged?.Invoke(this);
        }
    }


    public float? MinLimit
    {
        get => _minLimit;
        set
        {
            if (RaisePropertyChanged(ref _minLimit, value))
                _onColorChanged?.Invoke(this);
        }
    }

    public bool CanPickColor
    {
        get => _canPickColor;
        set => RaisePropertyChanged(ref _canPickColor, value);
    }

    public float? MaxLimit
    {
        get => _maxLimit;
        set
        {
            if (RaisePropertyChanged(ref _maxLimit, value))
                _onColorChanged?.Invoke(this);
        }
    }

    /// <summary>
    /// Turning max editing off clears MaxLimit, which fires onColorChanged, and OnPropertyChanged
    /// also sets Limit.Max to null. Turning it on leaves MaxLimit as it is.
    /// </summary>
    public bool IsEditMaxLimit
    {
        get => _isEditMaxLimit;
        set
        {
            if (!RaisePropertyChanged(ref _isEditMaxLimit, value))
                return;

            if (!_isEditMaxLimit)
                MaxLimit = null;
        }
    }


    public bool IsEditMinLimit
    {
        get => _isEditMinLimit;
        set
        {
            if (!RaisePropertyChanged(ref _isEditMinLimit, value))
                return;

            if (!_isEditMinLimit)
                MinLimit = null;
        }
    }

    public bool IsEditWeight
    {
        get => _isEditWeight;
        set
        {
            if (!RaisePropertyChanged(ref _isEditWeight, value))
                return;

            if (!_isEditWeight)
                Weight = null;
        }
    }

    public float? Weight
    {
        get => _weight;
        set
        {
            // Unlike the other setters, this one invokes onColorChanged without a null check; the
            // constructor takes that action as non-nullable.
            if (RaisePropertyChanged(ref _weight, value)) 
                _onColorChanged!.Invoke(this);
        }
    }

    /// <summary>
    /// Keeps the raw weight passed to the constructor, negative values included; it becomes null
    /// only when weight editing is turned off.
    /// </summary>
    public float? SourceWeight { get; private set; }


    public bool CanRemoveColor
    {
        get => _canRemoveColor;
        private set => RaisePropertyChanged(ref _canRemoveColor, value);
    }

    public ICommand CanColorPickChangedCommand { get; }
    public CommandWithOneParameterHandler<ColorShapeViewModel> RemoveCommand { get; }
    public ICommand PickColorCommand { get; }


    private readonly Action<ColorShapeViewModel>? _startColorPick;
    private readonly Action<ColorShapeViewModel>? _stopColorPick;
    private readonly Action<ColorShapeViewModel>? _onColorChanged;
    private System.Windows.Media.Color _color;
    private ShapeFigure _shape;
    private DataLimits _limit;
    private float? _minLimit;
    private bool _canPickColor;
    private float? _maxLimit;
    private bool _isEditMaxLimit;
    private bool _isEditMinLimit;
    private bool _isEditWeight;
    private float? _weight;
    private bool _canRemoveColor;

    /// <summary>
    /// A negative limit or weight means unset: it becomes null and its edit flag starts false. For
    /// example, Min -1 gives MinLimit null and IsEditMinLimit false, while Min 0.2 gives 0.2 and
    /// true. A null limit also stays unset, because both comparisons with null are false.
    /// </summary>
    public ColorShapeViewModel(Color color, Shape shape, DataLimits limit, float? weight,
        Action<ColorShapeViewModel>? startColorPick, Action<ColorShapeViewModel>? stopColorPick,
        Action<ColorShapeViewModel> remove, Action<ColorShapeViewModel> onColorChanged)
    {
        _color = ColorHelper.DrawingToMediaColor(color);
        _shape = ConvertShape(shape);
        _limit = limit;
        _minLimit = limit.Min < 0 ? null : limit.Min;
        _maxLimit = limit.Max < 0 ? null : limit.Max;
        SourceWeight = weight;
        _weight = weight < 0 ? null : weight;
        _isEditWeight = weight >= 0;
        _isEditMinLimit = limit.Min >= 0;
        _isEditMaxLimit = limit.Max >= 0;

        _startColorPick = startColorPick;
        _stopColorPick = stopColorPick;
        _onColorChanged = onColorChanged;

        CanPickColor = true;

        CanColorPickChangedCommand = new CommandWithOneParameterHandler<bool>(CanColorPickChanged);
        PickColorCommand = new CommandWithOneParameterHandler<MediaColor>(PickColor);
        // Removal's CanExecute reads CanRemoveColor, which stays false until Update sets it.
        RemoveCommand = new CommandWithOneParameterHandler<ColorShapeViewModel>(remove, e => CanRemoveColor);
    }

    private void PickColor(MediaColor color)
    {
        Color = color;
    }

    /// <summary>
    /// Sets whether removal is allowed, then raises CanExecuteChanged so bound controls query
    /// RemoveCommand again.
    /// </summary>
    public void Update(bool isCanRemove)
    {
        CanRemoveColor = isCanRemove;
        RemoveCommand.RaiseCanExecuteChanged();
    }

    private static ShapeFigure ConvertShape(Shape shape)
    {
        // Only Triangle, Quadrangle and Circle are mapped. Any other SDK shape throws during
        // construction.
        return shape switch
        {
            TelreRex.Analytics.SDK.Shape.Triangle => ShapeFigure.Triangle, TelreRex.Analytics.SDK.Shape.Quadrangle => ShapeFigure.Quadrangle,
            TelreRex.Analytics.SDK.Shape.Circle => ShapeFigure.Circle,
            _ => throw new ArgumentOutOfRangeException(nameof(shape), shape, null)
        };
    }

    /// <summary>
    /// Turning picking on calls startColorPick and turning it off calls stopColorPick; both are
    /// invoked with !, so each action that gets used must have been supplied.
    /// </summary>
    private void CanColorPickChanged(bool canColorPick)
    {
        if (canColorPick) _startColorPick!.Invoke(this);
        else _stopColorPick!.Invoke(this);
    }

    /// <summary>
    /// Clears the stored value behind each edit flag when that flag turns off.
    /// </summary>
    protected override void OnPropertyChanged(string? propertyName = null)
    {
        base.OnPropertyChanged(propertyName);
        switch (propertyName)
        {
            case nameof(IsEditMinLimit):
                // Limit.Min is assigned through a property getter, so DataLimits is a reference
                // type and every holder of the same instance sees this change.
                if (!IsEditMinLimit) Limit.Min = null;
                break;
            case nameof(IsEditMaxLimit):
                if (!IsEditMaxLimit) Limit.Max = null;
                break;
            case nameof(IsEditWeight):
                if (!IsEditWeight) SourceWeight = null;
                break;
        }
    }
}
