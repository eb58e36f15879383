using System;

namespace TelreRex.Analytics.Core;

public interface IVideoSourceFactory
{
    /// <summary>
    /// The scheme and content of the Uri decide which kind of source is created.
    /// </summary>
    IVideoSource CreateVideoSource(Uri uri);

    /// <summary>
    /// The source of a channel's source section, for the sources that are made from the whole
    /// section (its URI, virtual test and preferences).
    /// </summary>
    IVideoSource CreateVideoSource(Configuration.SourceSection source) => CreateVideoSource(new Uri(source.Uri));
}
