namespace TelreRex.Reports.HeatMaps.HeatMapControl;

/// <summary>
/// Maps a cell's share of the heat map's peak (0 to 1) to the share its colour shows. The intensity
/// slider's value is the power: 0 leaves the shares as they are, a positive value raises weak
/// motion (0.25 with slider 1 shows as 0.5), a negative one lowers it.
/// </summary>
public class HeatMapEvaluationFunction : NotifyObject
{
    private float _sliderToPower;

    public HeatMapEvaluationFunction(float sliderToPower)
    {
        _sliderToPower = sliderToPower;
    }

    public float SliderToPower
    {
        get => _sliderToPower;
        set => SetProperty(ref _sliderToPower, value);
    }

    public float Evaluate(float share) => (float)Math.Pow(share, Math.Pow(2, -SliderToPower));
}
