/*
 * Turns a stream of audio samples into a series of loudness values over a sliding window. The
 * constructor sizes a private buffer from the window length and sample rate. AddFrame copies
 * incoming samples into that buffer. Each time it fills, AddFrame records the loudness of the
 * whole window and slides it forward by a short gate step, so consecutive values overlap.
 */
namespace TelreRex.Codec.Audio;

public interface ISoundCalculator
{
    IReadOnlyList<float> AddFrame(float[] data);
}

public class SoundCalculator : ISoundCalculator
{
    private readonly SoundBuffer _window;
    

    public TimeSpan WindowTime { get; }
    
    public int SampleRate { get; }
    
    private TimeSpan GateTime { get; }

    public SoundCalculator(TimeSpan windowTime, int sampleRate)
    {
        if (windowTime <= TimeSpan.Zero) throw new ArgumentOutOfRangeException(nameof(windowTime));

        if (sampleRate <= 0) throw new ArgumentOutOfRangeException(nameof(sampleRate));

        WindowTime = windowTime;
        SampleRate = sampleRate;

        var size = (int)(sampleRate * windowTime.TotalSeconds);
        // The gate is a quarter of the window, capped at 0.1 s. A 1 s window at 8000 Hz gives 8000
        // samples and a gate of 800, so after the first value another arrives every 800 samples.
        var gateTimeInSeconds = Math.Min(windowTime.TotalSeconds / 4, 0.1);
        GateTime = TimeSpan.FromSeconds(gateTimeInSeconds);

        var gateSize = (int)(sampleRate * gateTimeInSeconds);

        _window = new SoundBuffer(size, gateSize);
    }

    public IReadOnlyList<float> AddFrame(float[] data)
    {
        var result = new List<float>();
        var next = 0;
        while (next < data.Length)
        {
            // Write takes only what fits, so a long frame loops and may yield several values,
            // while a short one may yield none.
            var written = _window.Write(data, next, data.Length - next);
            next += written;
            if (_window.IsFull)
            {
                var loudness = _window.GetLoudness();
                result.Add(loudness);
                _window.Gate();
            }
        }

        return result;
    }

    private class SoundBuffer
    {
        private readonly int _size;
        private readonly int _gate;
        private readonly float[] _samples;
        private int _position;

        public SoundBuffer(int size, int gate)
        {
            _size = size;
            _gate = gate;
            _samples = new float[size];
        }

        public bool IsFull => Remaining == 0;

        public int Remaining => _size - _position;

        public void Gate()
        {
            // Drops the oldest gate samples, zeroes the freed tail and moves the position back so
            // the next gate samples refill it.
            Array.Copy(_samples, _gate, _samples, 0, _size - _gate);
            Array.Clear(_samples, _size - _gate, _gate);
            _position -= _gate;
        }

        public int Write(float[] data, int offset, int count)
        {
            var n = Math.Min(Remaining, count);
            Array.Copy(data, offset, _samples, _position, n);
            _position += n;
            return n;
        }

        public float GetLoudness() => SoundHelper.GetLoudness(_samples);
    }
}
