/*
 * Recognized hand skeleton whose properties hold keypoints, each with a hand point type, an image
 * position as PointF and a confidence.
 */
using System.Collections.Generic;
using System.Drawing;
using Newtonsoft.Json;

namespace TelreRex.Analytics.Core;

public class HandSkeletonPoint
{
    public SkeletonHandPointType Type;
    public PointF Point;
    public float Confidence;
}

public class HandSkeletonProperties
{
    public IReadOnlyList<HandSkeletonPoint> Keypoints { get; set; }
}

public class HandSkeletonObject : RecognizedObject
{
    public HandSkeletonProperties Properties { get; set; }
}
