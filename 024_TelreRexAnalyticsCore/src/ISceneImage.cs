/*
 * Declares a disposable scene image that exposes its JPEG bytes.
 */
using System;

namespace TelreRex.Analytics.Core;

public interface ISceneImage : IDisposable
{
    byte[] Jpeg { get; }
}
