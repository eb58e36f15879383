/*
 * Holds upload detector settings whose properties are init-only, so they are fixed once the object
 * initializer finishes and are stored as given.
 */
using System;
using System.Drawing;

namespace TelreRex.Analytics.SDK
{
    public class UploadDetectorSettings
        : DetectorSettings
    {
        public SizeF MinSize { get; init; } = new SizeF(0.04f, 0.04f);

        public SizeF MaxSize { get; init; } = new SizeF(0.08f, 0.08f);

        /// <summary>
        /// Kinds and Classifier are plain integers that default to 0; Targets defaults to
        /// Unclassified, and DetectNotfound is off, which leaves NotfoundTime at one second.
        /// </summary>
        public int Kinds { get; init; } = 0;

        public int Classifier { get; init; } = 0;

        public float Threshold { get; init; } = 0.5f;

        public ObjectClassType Targets { get; init; } = ObjectClassType.Unclassified;

        public SizeF MinTargetSize { get; init; } = new SizeF(0.2f, 0.2f);

        public SizeF MaxTargetSize { get; init; } = new SizeF(0.4f, 0.4f);

        public bool DetectNotfound { get; init; } = false;

        public TimeSpan NotfoundTime { get; init; } = TimeSpan.FromSeconds(1);

        public TimeSpan ReactionTime { get; init; } = TimeSpan.FromSeconds(1);
    }
}
