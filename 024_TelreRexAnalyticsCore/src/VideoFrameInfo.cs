/*
 * Describes one video frame by id, time, substream flag, key frame index, optional overlay and
 * pixel size.
 */
using JetBrains.Annotations;

namespace TelreRex.Analytics.Core;

public record VideoFrameInfo(int ID, DateTime Timestamp, bool IsSubstream, int KeyFrameIdx, [CanBeNull]OverlayImageDescriptor Overlay, int Width, int Height);
