/*
 * Configures gesture detection on people. Human size bounds and a threshold are each stored only
 * after their check method returns. It also holds a classifier number, a reaction time and the
 * list pairing gestures with reactions.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace TelreRex.Analytics.SDK
{
    public class GestureDetectorSettings : DetectorSettings
    {
        private SizeF _minHumanSize;
        private SizeF _maxHumanSize;
        /// <summary>
        /// The constructor assigns 0.5 again through Threshold, so the default also passes
        /// CheckMinMaxFloatFitting; this initializer on its own would skip that check.
        /// </summary>
        private float _threshold = 0.5f;

        public GestureDetectorSettings()
        {
            MinHumanSize = new SizeF(0.05f, 0.1f);
            MaxHumanSize = new SizeF(0.2f, 0.4f);
            Threshold = 0.5f;
            ReactionTime = TimeSpan.FromSeconds(3);
            // Starts with no gesture reactions, so no gesture is paired with a reaction until the
            // list is replaced.
            Reactions = [];
            Classifier = 0;
        }

        public SizeF MinHumanSize
        {
            get => _minHumanSize;
            set => _minHumanSize = CheckMinMaxSizeFFitting(value);
        }

        public SizeF MaxHumanSize
        {
            get => _maxHumanSize;
            set => _maxHumanSize = CheckMinMaxSizeFFitting(value);
        }

        public int Classifier { get; set; }

        public float Threshold
        {
            get => _threshold;
            set => _threshold = CheckMinMaxFloatFitting(value);
        }

        public TimeSpan ReactionTime { get; set; }
        public IReadOnlyList<GestureReaction> Reactions { get; set; }
    }
}
