/*
 * Recognized face skeleton whose properties hold keypoints, each with a face point type, an image
 * position as PointF and a confidence.
 */
using System.Collections.Generic;
using System.Drawing;
using Newtonsoft.Json;

namespace TelreRex.Analytics.Core;

public class FaceSkeletonPoint
{
    public SkeletonFacePointType Type;
    public PointF Point;
    public float Confidence;
}

public class FaceSkeletonProperties
{
    public IReadOnlyList<FaceSkeletonPoint> Keypoints { get; set; }
}

public class FaceSkeletonObject : RecognizedObject
{
    public FaceSkeletonProperties Properties { get; set; }
}
