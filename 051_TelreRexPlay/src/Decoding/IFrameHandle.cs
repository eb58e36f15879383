using System;
using TelreRex.Play.Rendering;

namespace TelreRex.Play.Decoding;

/// <summary>
/// Указатель на декодируемый кадр
/// </summary>
public interface IFrameHandle : IDisposable
{
    /// <summary>
    /// The callback receives two ints and returns the holder to fill. The result reports success.
    /// </summary>
    bool GrabSource(Func<int, int, IImageHolder> action, bool isInvertedColors, bool optimizePerformance, bool wideRange);
}
