using System;

namespace ConfigGUI.Model.Video;

/// <summary>
/// Time spent on depth processing. Empty has zero duration, which gives the full frame delay.
/// </summary>
public record struct ProcessResult(TimeSpan Duration)
{
    public static ProcessResult Empty = new ProcessResult();
}
