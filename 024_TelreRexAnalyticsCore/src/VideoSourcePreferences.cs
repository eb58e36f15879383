namespace TelreRex.Analytics.Core;

public class VideoSourcePreferences
{
    /// <summary>
    /// One shared instance with both options off. Its setters change it for every caller.
    /// </summary>
    public static VideoSourcePreferences Default { get; } = new VideoSourcePreferences();

    /// <summary>
    /// What a source that only feeds the analytics asks for: every frame, no sound; an instance of
    /// its own, so changes to Default do not reach it.
    /// </summary>
    public static VideoSourcePreferences DefaultAnalyticSourcePreferences { get; } = new VideoSourcePreferences();
    
    public bool WithAudio {get;set;}

    public bool OnlyKeyFrames{get;set;}
}
