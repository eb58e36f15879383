using System.Collections.ObjectModel;

namespace ConfigGUI.View;

/// <summary>
/// Feeds an audio level display: samples are appended and the collection is capped at MaxCount.
/// </summary>
public interface ISoundInterface
{
    ObservableCollection<float> Samples { get; }
    int MaxCount { get; }
    float Sensitivity { get; set; }

    void AddSample(float value);
    /// <summary>
    /// Takes a decode step number together with the raw frame bytes it belongs to.
    /// </summary>
    void AddDecodeMessage((int step, byte[] frameBuffer) valueTuple);
}
