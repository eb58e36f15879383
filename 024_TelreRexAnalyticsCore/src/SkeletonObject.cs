/*
 * Recognized body skeleton whose properties hold keypoints and joints. Each keypoint has a point
 * type, a PointF position and a confidence; each joint has only a joint type and a confidence,
 * with no position.
 */
using System.Collections.Generic;
using System.Drawing;
using Newtonsoft.Json;

namespace TelreRex.Analytics.Core;

public class SkeletonPoint
{
    public SkeletonPointType Type;
    public PointF Point;
    public float Confidence;
}

public class SkeletonJoint
{
    public SkeletonJointType Type;
    public float Confidence;
}

public class SkeletonProperties
{
    public IReadOnlyList<SkeletonPoint> Keypoints { get; set; }
    public IReadOnlyList<SkeletonJoint> Joints { get; set; }
}

public class SkeletonObject : RecognizedObject
{
    public SkeletonProperties Properties { get; set; }
}
