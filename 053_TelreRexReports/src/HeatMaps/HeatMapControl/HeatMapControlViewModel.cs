using System.ComponentModel;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Catel.Data;
using Catel.MVVM;
using TelreRex.Play.Decoding.HeatMap;

namespace TelreRex.Reports.HeatMaps.HeatMapControl;

/// <summary>
/// Draws a heat map as an image: each cell's share of the peak, through the evaluation function,
/// picks its colour from the colour scheme. Redrawn when the data, scheme or function changes.
/// </summary>
public class HeatMapControlViewModel : ViewModelBase
{
    public static readonly PropertyData HeatMapDataProperty = RegisterProperty<HeatMapControlViewModel, HeatMapData>(x => x.HeatMapData);
    public static readonly PropertyData SelectedColorSchemeProperty = RegisterProperty<HeatMapControlViewModel, IReadOnlyList<Color>>(x => x.SelectedColorScheme);
    public static readonly PropertyData EvaluationFunctionProperty = RegisterProperty<HeatMapControlViewModel, HeatMapEvaluationFunction>(x => x.EvaluationFunction);
    public static readonly PropertyData HeatMapImageProperty = RegisterProperty<HeatMapControlViewModel, BitmapSource>(x => x.HeatMapImage);

    public HeatMapData HeatMapData
    {
        get => GetValue<HeatMapData>(HeatMapDataProperty);
        set => SetValue(HeatMapDataProperty, value);
    }

    public IReadOnlyList<Color> SelectedColorScheme
    {
        get => GetValue<IReadOnlyList<Color>>(SelectedColorSchemeProperty);
        set => SetValue(SelectedColorSchemeProperty, value);
    }

    public HeatMapEvaluationFunction EvaluationFunction
    {
        get => GetValue<HeatMapEvaluationFunction>(EvaluationFunctionProperty);
        set => SetValue(EvaluationFunctionProperty, value);
    }

    public BitmapSource HeatMapImage
    {
        get => GetValue<BitmapSource>(HeatMapImageProperty);
        private set => SetValue(HeatMapImageProperty, value);
    }

    protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);
        if (e.PropertyName == nameof(EvaluationFunction))
        {
            if (e.OldValue is HeatMapEvaluationFunction old)
                old.PropertyChanged -= OnEvaluationFunctionChanged;
            if (EvaluationFunction is not null)
                EvaluationFunction.PropertyChanged += OnEvaluationFunctionChanged;
        }

        if (e.PropertyName is nameof(HeatMapData) or nameof(SelectedColorScheme) or nameof(EvaluationFunction))
            Redraw();
    }

    private void OnEvaluationFunctionChanged(object sender, PropertyChangedEventArgs e) => Redraw();

    private void Redraw()
    {
        var data = HeatMapData;
        if (data is null || SelectedColorScheme is null || SelectedColorScheme.Count < 2 || EvaluationFunction is null)
        {
            HeatMapImage = null;
            return;
        }

        var peak = data.GetData().DefaultIfEmpty(0).Max();
        var colors = new HeatMapColorSchemeFunction(SelectedColorScheme);
        var function = EvaluationFunction;
        HeatMapImage = HeatMapBitmapHelper.GetHeatMap(data,
            value => colors.PickColor(peak > 0 ? function.Evaluate(value / peak) : 0));
    }
}
