/*
 * Position of a frame, given as a key frame index plus a delta index.
 */
namespace ConfigGUI.Model.Video;

public interface IIndexFrame
{
    int KeyFrameIdx { get; }
    int DeltaFrameIndex { get; }
}
