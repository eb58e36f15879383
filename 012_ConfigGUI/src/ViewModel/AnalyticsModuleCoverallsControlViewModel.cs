/*
 * Edits a channel's coveralls-control detector settings for a WPF view. On initialization,
 * detector fields are copied into bindable properties, and OnPropertyChanged writes later edits
 * back to the detector. Colors holds a list of body/legs colour pairs. Adding, removing or editing
 * a pair rebuilds Detector.Colors from the whole list and refreshes CanAddColor. StartColorPick
 * and StopColorPick are passed into every pair, so only one colour is picked at a time, and
 * _colorPicking tracks that colour. OnParameterInitialized must run before any member that touches
 * Colors, because that method creates the collection.
 */
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows;

using Config.GUI.Helpers.Wpf;

using ConfigGUI.View.EditChannelModules.Module;
using ConfigGUI.ViewModel.EditChannelModules.Module;

using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;

namespace ConfigGUI.ViewModel;

public class AnalyticsModuleCoverallsControlViewModel : HumanModule<AnalyticsModuleCoverallsControl>
{
    /// <summary>
    /// Upper limit on colour pairs: with 4 pairs, 4 &lt; 4 is false, so CanAddColor turns off.
    /// </summary>
    private const int MaxColors = 4;

    private bool _controlBody;
    private bool _controlLegs;
    private bool _canAddColor;
    /// <summary>
    /// The colour being picked, or null when no pick is active. It is set by StartColorPick and
    /// cleared by StopColorPick. It blocks removal of its own pair and decides whether new pairs
    /// may start picking.
    /// </summary>
    private ColorViewModel _colorPicking;
    private bool _isSkeletonTrackingEnabled;
    private ColorAlgorithm _typeAlgorithm;
    private ObservableCollection<DoubleColorViewModel> _colors;

    /// <summary>
    /// Searches the channel's detector entries on every access and casts the coveralls-control
    /// value; First throws if no entry has that key.
    /// </summary>
    public override CoverallsControlDetectorSettings Detector => (CoverallsControlDetectorSettings)ChannelInfo!.AnalyticsChannel.Analytics.Detectors
        .First(d => d.Key == AnalyticsDetectorType.CoverallsControl).Value;

    public ColorAlgorithm TypeAlgorithm
    {
        get => _typeAlgorithm;
        set => RaisePropertyChanged(ref _typeAlgorithm, value);
    }

    public bool ControlBody
    {
        get => _controlBody;
        set => RaisePropertyChanged(ref _controlBody, value);
    }

    public bool IsSkeletonTrackingEnabled
    {
        get => _isSkeletonTrackingEnabled;
        set => RaisePropertyChanged(ref _isSkeletonTrackingEnabled, value);
    }

    public bool ControlLegs
    {
        get => _controlLegs;
        set => RaisePropertyChanged(ref _controlLegs, value);
    }

    public ObservableCollection<DoubleColorViewModel> Colors
    {
        get => _colors;
        private set => RaisePropertyChanged(ref _colors, value);
    }

    public bool CanAddColor
    {
        get => _canAddColor;
        private set => RaisePropertyChanged(ref _canAddColor, value);
    }

    /// <summary>
    /// Preset colours handed out in rotation to new pairs.
    /// </summary>
    public readonly Queue<Color> Palette = new();

    public AnalyticsModuleCoverallsControlViewModel(AnalyticServiceHttp httpService) : base(httpService)
    {
        Palette.Enqueue(Color.FromArgb(red: 000 , green: 156, blue: 091));
        Palette.Enqueue(Color.FromArgb(red: 008 , green: 111, blue: 178));
        Palette.Enqueue(Color.FromArgb(red: 250 , green: 124, blue: 022));
        Palette.Enqueue(Color.Red);

        AddColorCommand = new CommandHandler(AddColor);
    }

    /// <summary>
    /// Runs after initialization and after each rebuild of the detector colours, so the add button
    /// follows the pair count.
    /// </summary>
    private void UpdateCanAddColor()
    {
        CanAddColor = Colors.Count < MaxColors;
    }

    protected override void OnParameterInitialized()
    {
        base.OnParameterInitialized();

        ControlBody = Detector.ControlBody;
        ControlLegs = Detector.ControlLegs;
        TypeAlgorithm = Detector.Algorithm;
        IsSkeletonTrackingEnabled = ChannelInfo!.AnalyticsChannel.Analytics.Analyse.SkeletonTracking;

        // Each stored pair becomes a view model wired to this class's pick, remove and change
        // callbacks, so later edits in a pair route back into UpdateDetectorColors.
        var colorPairs = Detector.Colors.Select(color => new DoubleColorViewModel(color.BodyColor, color.LegsColor, StartColorPick, StopColorPick, RemoveColor, OnColorChanged));
        Colors = new ObservableCollection<DoubleColorViewModel>(colorPairs);
        
        UpdateCanAddColor();
    }

    /// <summary>
    /// Removal is refused at one pair, so removing never takes the list below one entry.
    /// </summary>
    private bool CanRemove => Colors.Count > 1;


    protected override void SetMinHumanSize(SizeF value)
    {
        Detector.MinHumanSize = value;
    }

    protected override void SetMaxHumanSize(SizeF value)
    {
        Detector.MaxHumanSize = value;
    }
    
    /// <summary>
    /// Only the chosen colour keeps the flag for its kind of pick (popup or normal). Every colour
    /// loses the other kind, so no second pick can begin until StopColorPick resets them.
    /// </summary>
    private void StartColorPick(ColorViewModel colorVM, bool isPopupColor)
    {
        foreach (var colorOrigin in Colors)
        {
            if (isPopupColor)
            {
                colorOrigin.Color1.CanPickPopupColor = colorOrigin.Color1 == colorVM;
                colorOrigin.Color2.CanPickPopupColor = colorOrigin.Color2 == colorVM;

                colorOrigin.Color1.CanPickColor = false;
                colorOrigin.Color2.CanPickColor = false;
            }
            else
            {
                colorOrigin.Color1.CanPickColor = colorOrigin.Color1 == colorVM;
                colorOrigin.Color2.CanPickColor = colorOrigin.Color2 == colorVM;


                colorOrigin.Color1.CanPickPopupColor = false;
                colorOrigin.Color2.CanPickPopupColor = false;
            }


        }

        _colorPicking = colorVM;

        if (_constructorFigure != null)
            _constructorFigure.Visibility = Visibility.Hidden;
    }

    /// <summary>
    /// Clears the active pick and re-enables both kinds of pick on every colour, undoing
    /// StartColorPick.
    /// </summary>
    private void StopColorPick(ColorViewModel colorVM, bool isPopup)
    {
        _colorPicking = null;

        foreach (var colorOrigin in Colors)
        {
            colorOrigin.Color1.CanPickColor = true;
            colorOrigin.Color2.CanPickColor = true;

            colorOrigin.Color1.CanPickPopupColor = true;
            colorOrigin.Color2.CanPickPopupColor = true;
        }

        if (_constructorFigure != null)
            _constructorFigure.Visibility = Visibility.Visible;
    }

    private void RemoveColor(DoubleColorViewModel colorViewModel)
    {
        if (CanRemove)
        {
            // The pair holding the colour being picked is kept, so the active pick never loses its
            // colour.
            if (colorViewModel.Color1 == _colorPicking ||
                colorViewModel.Color2 == _colorPicking)
                return;

            Colors.Remove(colorViewModel);

            UpdateDetectorColors();
        }
    }

    private void OnColorChanged(DoubleColorViewModel sender, ColorViewModel color) => UpdateDetectorColors();

    /// <summary>
    /// Takes the head of the queue and puts it back at the tail: the fifth call returns the first
    /// colour again.
    /// </summary>
    public Color GetColor()
    {
        var currentColor = Palette.Dequeue();
        Palette.Enqueue(currentColor);

        return currentColor;
    }
    
    public CommandHandler AddColorCommand { get; }

    private void AddColor()
    {
        var currentColor = GetColor();

        var newDoubleColor = new DoubleColorViewModel(currentColor, currentColor, StartColorPick, StopColorPick, RemoveColor, OnColorChanged);

        // A pair added during a pick starts with picking disabled, matching what StartColorPick
        // set on the others.
        newDoubleColor.Color1.CanPickColor = _colorPicking == null;
        newDoubleColor.Color1.CanPickPopupColor = _colorPicking == null;
        newDoubleColor.Color2.CanPickColor = _colorPicking == null;
        newDoubleColor.Color2.CanPickPopupColor = _colorPicking == null;

        Colors.Add(newDoubleColor);
        
        UpdateDetectorColors();
    }

    /// <summary>
    /// Rebuilds the detector list from scratch. Index i of the body array pairs with index i of the
    /// legs array, both taken from the same Colors entry, so two pairs give two ColorCoveralls in
    /// list order. Each colour is converted with MediaToDrawingColor.
    /// </summary>
    private void UpdateDetectorColors()
    {
        var bodies = Colors.Select(colorVm => colorVm.Color1.Color.MediaToDrawingColor()).ToArray();
        var legs = Colors.Select(colorVm => colorVm.Color2.Color.MediaToDrawingColor()).ToArray();

        var collection = new List<ColorCoveralls>();
        for (var i = 0; i < bodies.Length; i++)
        {
            collection.Add(new ColorCoveralls
            {
                BodyColor = bodies[i],
                LegsColor = legs[i]
            });
        }

        Detector.Colors = collection;
        
        UpdateCanAddColor();
    }

    /// <summary>
    /// After the base notification, each edited property is written to the detector.
    /// </summary>
    protected override void OnPropertyChanged(string? propertyName = null)
    {
        base.OnPropertyChanged(propertyName);
        
        switch (propertyName)
        {
            case nameof(TypeAlgorithm):
                Detector.Algorithm = TypeAlgorithm;
                break;
            case nameof(ControlBody):
                Detector.ControlBody = ControlBody;

                // At least one of body or legs must stay on. Clearing the last one sets it back to
                // true, which runs this method again through the setter and overwrites the false
                // just written to the detector. The return skips the pick cancel.
                if (!ControlBody && !ControlLegs)
                {
                    ControlBody = true;
                    return;
                }


                // Turning off body control cancels an active pick on a body colour (Color1), so no
                // body colour stays in pick mode.
                if (ControlBody == false)
                {
                    if (_colorPicking != null)
                    {
                        if (Colors.Any(x => x.Color1 == _colorPicking))
                        {
                            _colorPicking.CancelPickCommand?.Execute(null);
                        }
                    }
                }

                break;
            case nameof(ControlLegs):
                Detector.ControlLegs = ControlLegs;

                if (!ControlLegs && !ControlBody)
                {
                    ControlLegs = true;
                    return;
                }


                // Same rule for legs: an active pick on a legs colour (Color2) is cancelled.
                if (ControlLegs == false)
                {
                    if (_colorPicking != null)
                    {
                        if (Colors.Any(x => x.Color2 == _colorPicking))
                        {
                            _colorPicking.CancelPickCommand?.Execute(null);
                        }
                    }
                }
                break;
        }
    }
}
