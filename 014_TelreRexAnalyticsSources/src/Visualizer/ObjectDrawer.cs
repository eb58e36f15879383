/*
 * Base for per-type object drawers: DrawObject draws one analytics object, and the helpers map its
 * bounding box to pixels and shorten its ID for labels.
 */
using global::TelreRex.Analytics.Core;
using JetBrains.Annotations;
using OpenCvSharp;
using System;

namespace TelreRex.Analytics.Sources.Visualizer
{
    internal abstract class ObjectDrawer : DrawerBase
    {
        public abstract void DrawObject([NotNull] Mat frame, AnalyticsObject obj);

        protected static Rect GetRect([NotNull] Mat frame, AnalyticsObject obj)
        {
            var box = obj.BoundingBox;
            return GetRect(frame, box);
        }

        protected static string GetID(Guid id)
        {
            // The "N" format gives 32 hex digits without hyphens, and [24..] keeps the last 8, so
            // an ID ending 89abcdef gives 89abcdef.
            return id.ToString("N")[24..];
        }
    }
}
