/*
 * Static audio math on float sample arrays: a window length from a sensitivity, and averages used
 * as loudness.
 */
namespace TelreRex.Codec.Audio;

public static class SoundHelper
{
    public static TimeSpan GetWindowTime(float sensitivity)
    {
        // maps (0 .. 1) to (10 .. 0.2)
        var s = sensitivity;
        // At a sensitivity of 0.5 the formula gives 2.1 - 9.1 + 10 = 3 seconds.
        return TimeSpan.FromSeconds(8.4 * s * s - 18.2 * s + 10);
    }

    public static float GetLoudness(float[] data) => MeanSquare(data);
    
    private static float ToDb(float value) => (float)(10.0 * Math.Log10(value));

    public static float Mean(float[] data)
    {
        double mean = 0;

        for (var i = 0; i < data.Length; ++i)
            mean += data[i];

        return (float)(mean / data.Length);
    }

    public static float MeanAbs(float[] data)
    {
        double sum = 0;

        for (var i = 0; i < data.Length; ++i)
            sum += Math.Abs(data[i]);

        return (float)(sum / data.Length);
    }

    public static float MeanSquare(float[] data)
    {
        if (data.Length == 0) return 0;

        double sqr = 0;
        for (var i = 0; i < data.Length; ++i)
        {
            sqr += data[i] * data[i];
        }

        // Returns the square root of the mean square, so GetLoudness yields RMS; samples 3 and -4
        // give sqrt(12.5) ≈ 3.54.
        return (float)Math.Sqrt(sqr / data.Length);
    }

    /// <summary>
    /// Subtracts the mean first, so a constant offset adds nothing: samples 1 and 3 give 1.
    /// </summary>
    public static float VolumeRMS(float[] data)
    {
        if (data.Length == 0) return 0;

        double mean = Mean(data);

        double sumSquareDif = 0;

        for (var i = 0; i < data.Length; ++i)
            sumSquareDif += (data[i] - mean) * (data[i] - mean);

        return (float)Math.Sqrt(sumSquareDif / data.Length);
    }
}
