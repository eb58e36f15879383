/*
 * Maps linear power values onto a 0..1 scale covering the top 20 dB, and back again.
 */
using System;

namespace ConfigGUI.View;

public static class VolumeHelper
{
    private const float silence = 20; // dB

    public static float ToRelativeDbValue(float loudness)
    {
        var db = ToDb(loudness);

        // For example, a power of 0.1 is -10 dB, giving (-10+20)/20 = 0.5; powers above 1 give 1
        // and anything below -20 dB gives 0.
        return Math.Max(0, (Math.Min(0, db) + silence) / silence);
    }

    private static float ToDb(float value)
    {
        return (float)(10 * Math.Log10(value));
    }

    public static float FromRelativeDbValue(float relativeDbValue)
    {
        var clamped = Math.Max(0f, Math.Min(relativeDbValue, 1f));
        if (clamped == 0f) return 0f;
        var db = clamped * silence - silence;
        var power = Math.Pow(10, db / 10);
        return (float)power;
    }
}
