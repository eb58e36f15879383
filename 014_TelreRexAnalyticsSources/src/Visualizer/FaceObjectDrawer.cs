/*
 * Outlines face objects with a 2-pixel rectangle around their bounding box, after
 * ImageHelper.Inflate with 2. The colour is always cyan, or in multicolour mode is chosen from the
 * face ID.
 */
using TelreRex.Analytics.Core;
using OpenCvSharp;
using System;
using System.Drawing;
using System.Globalization;

namespace TelreRex.Analytics.Sources.Visualizer
{
    internal class FaceObjectDrawer : ObjectDrawer
    {
        private static readonly Scalar[] Colors =
        {
            Scalar.Cyan,
            Scalar.Magenta,
            Scalar.Yellow,
            Scalar.Red,
            Scalar.Green,
            Scalar.Blue
        };

        public bool Multicolor { get; set; }

        public override void DrawObject(Mat frame, AnalyticsObject obj)
        {
            var box = ImageHelper.Inflate(obj.BoundingBox, 2);
            var objRect = GetRect(frame, box);
            Cv2.Rectangle(frame, objRect, GetColor(obj.ID), 2);
        }

        private Scalar GetColor(Guid faceID)
        {
            if (Multicolor)
            {
                var id = GetID(faceID);
                // GetID yields the last 8 hex digits, which always fit a uint. For example, an ID
                // ending 0000000a parses to 10, and 10 % 6 = 4 selects Green.
                var num = uint.Parse(id, NumberStyles.HexNumber);
                return Colors[num % Colors.Length];
            }
            return Colors[0];
        }
    }
}
