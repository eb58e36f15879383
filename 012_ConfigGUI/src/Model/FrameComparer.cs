/*
 * Orders frames by key-frame index and then by delta index within the same key frame; Make
 * compares through one shared static instance.
 */
using System.Collections.Generic;
using ConfigGUI.Model.Video;

namespace ConfigGUI.Model;

public class FrameComparer : IComparer<IIndexFrame>
{
    private static readonly FrameComparer Comparer = new FrameComparer();
    
    public static int Make(IIndexFrame frame1, IIndexFrame frame2) => Comparer.Compare(frame1, frame2);
    
    public int Compare(IIndexFrame? frame1, IIndexFrame? frame2)
    {
        if (ReferenceEquals(frame1, frame2)) return 0;
        // Nulls sort first. A null frame2 makes frame1 the larger one, and two nulls are equal
        // through the reference check above.
        if (frame2 is null) return 1;
        if (frame1 is null) return -1;
        //полная копия меньше изображения на основе дельт
        if (frame1.KeyFrameIdx > frame2.KeyFrameIdx) return 1;
        if (frame1.KeyFrameIdx < frame2.KeyFrameIdx) return -1;
        if (frame1.DeltaFrameIndex > frame2.DeltaFrameIndex) return 1;
        if (frame1.DeltaFrameIndex < frame2.DeltaFrameIndex) return -1;
        return 0;
    }
}
