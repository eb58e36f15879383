using System;

namespace TelreRex.Analytics.Core;

public interface IVideoSourceFactory
{
    /// <summary>
    /// The scheme and content of the Uri decide which kind of source is created.
    /// </summary>
    IVideoSource CreateVideoSource(Uri uri);
}
