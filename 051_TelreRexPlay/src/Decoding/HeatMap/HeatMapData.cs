namespace TelreRex.Play.Decoding.HeatMap;

/// <summary>
/// A heat map: one value a cell, row by row, width cells a row.
/// </summary>
public class HeatMapData
{
    private readonly float[] _data;

    public HeatMapData(float[] data, int width, int height)
    {
        _data = data;
        Width = width;
        Height = height;
    }

    public int Width { get; }

    public int Height { get; }

    public float[] GetData()
    {
        return _data;
    }
}
