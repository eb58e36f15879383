/*
 * Data-contract serializable frame rate modes. Each one answers whether only key frames should be
 * used, given whether the video cell is expanded and whether PTZ is open. FrameRateModes.All lists
 * one shared instance of each of the four modes.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TelreRex.Play.Video;

[DataContract(Namespace = "")]
public abstract class FrameRateMode
{
    /// <summary>
    /// isPtzOpen defaults to false only when called through the base type; the overrides declare no
    /// default.
    /// </summary>
    public abstract bool IsKeyFrames(bool isVideoCellExpanded, bool isPtzOpen = false);
}

[DataContract(Namespace = "")]
public class OnlyKeyFramesMode : FrameRateMode
{
    public static readonly OnlyKeyFramesMode Mode = new();
    private OnlyKeyFramesMode()
    {
    }

    public override Boolean IsKeyFrames(Boolean isVideoCellExpanded, Boolean isPtzOpen)
    {
        return true;
    }
}

[DataContract(Namespace = "")]
public class AllFramesMode : FrameRateMode
{
    public static readonly AllFramesMode Mode = new();

    /// <summary>
    /// Unlike the other modes, this constructor is public, so instances other than Mode can be
    /// created.
    /// </summary>
    public AllFramesMode()
    {
    }

    public override Boolean IsKeyFrames(Boolean isVideoCellExpanded, Boolean isPtzOpen)
    {
        return false;
    }
}

[DataContract(Namespace = "")]
public class SecondsPerFrameMode : FrameRateMode
{
    /// <summary>
    /// The private constructor makes this one-second instance the only one built in code. Seconds
    /// is serialized under the data member name "Seconds".
    /// </summary>
    public static SecondsPerFrameMode OneSecondPerFrameMode { get; } = new(1);

    [DataMember(Name = "Seconds")]
    public Int32 Seconds { get; private set; }

    private SecondsPerFrameMode(Int32 seconds)
    {
        Seconds = seconds;
    }

    /// <summary>
    /// Returns false, as AllFramesMode does; the Seconds value plays no part in this answer.
    /// </summary>
    public override Boolean IsKeyFrames(Boolean isVideoCellExpanded, Boolean isPtzOpen)
    {
        return false;
    }
}

[DataContract(Namespace = "")]
public class AutoFramesMode : FrameRateMode
{
    public static readonly AutoFramesMode Mode = new();
    private AutoFramesMode()
    {
    }

    /// <summary>
    /// Key frames only while the cell is collapsed and PTZ is closed. Expanding the cell or opening
    /// PTZ switches to all frames.
    /// </summary>
    public override Boolean IsKeyFrames(Boolean isVideoCellExpanded, Boolean isPtzOpen)
    {
        return !isVideoCellExpanded && !isPtzOpen;
    }
}

public static class FrameRateModes
{
    public static readonly IReadOnlyList<FrameRateMode> All = new List<FrameRateMode> {SecondsPerFrameMode.OneSecondPerFrameMode, OnlyKeyFramesMode.Mode, AllFramesMode.Mode, AutoFramesMode.Mode};

}
