/*
 * Hands out compressed images one per GetNext call, and supports Reset and disposal.
 */
using System;

namespace TelreRex.Analytics.Core.Services;

public interface IOverlaysReader : IDisposable
{
    CompressedImage GetNext();
    void Reset();
}
