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
    /// Takes a block of decoded sound: its sample rate and its 16-bit samples.
    /// </summary>
    void AddDecodeMessage((int sampleRate, byte[] samples) valueTuple);
}
