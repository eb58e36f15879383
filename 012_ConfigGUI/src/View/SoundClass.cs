/*
 * Turns decoded 16-bit PCM frames into a rolling list of relative loudness values. Each frame is
 * scaled to floats and fed to a SoundCalculator built for the current sample rate and for a window
 * time derived from Sensitivity. Each power value it returns is mapped to the range 0..1 and
 * appended on the UI dispatcher. A change of sample rate or of Sensitivity rebuilds the
 * calculator.
 */
using JetBrains.Annotations;
using TelreRex.Codec.Audio;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace ConfigGUI.View;

public class SoundClass:INotifyPropertyChanged, ISoundInterface
{
    public int MaxCount
    {
        get => _maxCount;
        private set
        {
            if (value == _maxCount) return;
            _maxCount = value;
            OnPropertyChanged();
        }
    }
    
    public float Sensitivity
    {
        get => _sensitivity;
        set
        {
            if (value.Equals(_sensitivity)) return;
            _sensitivity = value;
            OnPropertyChanged();
        }
    }

    public void AddSample(float value)
    {
        // Samples is changed only on the dispatcher thread. Oldest entries are dropped first so
        // the count stays within MaxCount, e.g. with MaxCount 600 and 600 entries, one is removed
        // and then one is added.
        Application.Current.Dispatcher.BeginInvoke( () =>
        {
            while (Samples.Count >= MaxCount)
                Samples.RemoveAt(0);
            Samples.Add(value);
        } );
    } 

    [CanBeNull] 
    private SoundCalculator _calculator;

    private int _currentSampleRate;
    private int _maxCount;
    private float _sensitivity;

    public void AddDecodeMessage((int sampleRate, byte[] samples) e)
    {
        // The first frame also lands here, since _currentSampleRate starts at 0.
        if (_currentSampleRate != e.sampleRate)
        {
            _currentSampleRate = e.sampleRate;
            Reset();
        }
        
        AddDecodeToPlayMessage(e.samples);
    }
    
    private void Reset()
    {
        if (_currentSampleRate <= 0)
            return;
        var timePerMessage = SoundHelper.GetWindowTime(Sensitivity);

        _calculator =  new SoundCalculator(timePerMessage, _currentSampleRate);
    }
    
    private void AddDecodeToPlayMessage(byte[] data)
    {
        // Frames are ignored until a positive sample rate is seen, because _calculator is null
        // before then.
        if (_currentSampleRate <= 0)
            return;
        var samplesFloat = Convert16BitToFloat(data);
        var power = _calculator?.AddFrame(samplesFloat);

        if (power != null)
        {
            foreach (var loudness in power)
            {
                var relative = VolumeHelper.ToRelativeDbValue(loudness);
                AddSample(relative);
            }
        }
    }
    
    public ObservableCollection<float> Samples { get; } = new();

    public SoundClass(int maxCount = 600)
    {
        MaxCount = maxCount;
    }
    
    public static unsafe float[] Convert16BitToFloat(byte[] input)
    {
        // Each pair of bytes is read as a short in machine byte order, and an odd trailing byte is
        // dropped; dividing by 32768 maps -32768 to -1 and 32767 to about 0.99997.
        var count = input.Length / 2;
        var output = new float[count];

        fixed (byte* b = input)
        fixed (float* f = output)
        {
            var bPtr = (short*)b;
            float* fPtr = f;

            for (var i = 0; i < count; i++)
            {
                *fPtr++ = (*bPtr++) / 32768f;
            }
        }

        return output;
    }
    
    public event PropertyChangedEventHandler PropertyChanged;

    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        // Rebuilding the calculator makes a new Sensitivity take effect on the next frame.
        if (propertyName == nameof(Sensitivity))
        {
            Reset();
        }
    }
}
