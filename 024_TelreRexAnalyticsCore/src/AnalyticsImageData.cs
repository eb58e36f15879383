using System;

namespace TelreRex.Analytics.Core;

/// <summary>
/// A scene image on its way to the image store, with what frees its frame once it is stored.
/// </summary>
public record AnalyticsImageData(ImageWithId Image, Action ReleaseAction)
{
    public void Release() => ReleaseAction?.Invoke();
}
