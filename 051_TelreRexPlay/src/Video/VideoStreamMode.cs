/*
 * Data-contract serializable choices of video stream, each deciding from the actual width and a
 * threshold whether the substream is used. Auto picks the substream only below the threshold, Main
 * never does and Substream always does. VideoStreamModes.All holds the single instance of each, as
 * their constructors are private.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TelreRex.Play.Video;

[DataContract(Namespace = "")]
public abstract class VideoStreamMode
{
    public abstract Boolean IsSubstream(int actualWidth, int substreamThreshold);
}

[DataContract(Namespace = "")]
public class AutoVideoStreamMode : VideoStreamMode
{
    public static readonly AutoVideoStreamMode Mode = new();


    private AutoVideoStreamMode()
    {

    }

    public override Boolean IsSubstream(int actualWidth, int substreamThreshold)
    {
        // Example: with a threshold of 640, width 320 selects the substream, while 640 or more
        // keeps the main stream, because the comparison is strict.
        return actualWidth < substreamThreshold;
    }
}


[DataContract(Namespace = "")]
public class MainVideoStreamMode : VideoStreamMode
{
    public static readonly MainVideoStreamMode Mode = new();

    private MainVideoStreamMode()
    {
            
    }

    public override Boolean IsSubstream(int actualWidth, int substreamThreshold)
    {
        return false;
    }
}

[DataContract(Namespace = "")]
public class SubstreamMode : VideoStreamMode
{
    public static readonly SubstreamMode Mode = new();

    private SubstreamMode()
    {
        
    }

    public override Boolean IsSubstream(int actualWidth, int substreamThreshold)
    {
        return true;
    }
}

public static class VideoStreamModes
{
    public static readonly IReadOnlyList<VideoStreamMode> All = new List<VideoStreamMode> { AutoVideoStreamMode.Mode, MainVideoStreamMode.Mode, SubstreamMode.Mode };
}
