namespace TelreRex.Analytics.Core;

public class VideoSourcePreferences
{
    /// <summary>
    /// One shared instance with both options off. Its setters change it for every caller.
    /// </summary>
    public static VideoSourcePreferences Default { get; } = new VideoSourcePreferences();
    
    public bool WithAudio {get;set;}

    public bool OnlyKeyFrames{get;set;}
}
