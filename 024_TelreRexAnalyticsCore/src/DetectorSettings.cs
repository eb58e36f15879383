/*
 * Base of the settings classes: it sets the Engine and Sensitivity defaults and gives subclasses
 * static range checks that either return the value or throw ArgumentException. Property setters
 * assign the checked result, so a rejected value never reaches the backing field.
 */
using Newtonsoft.Json;
using System;
using System.Drawing;

namespace TelreRex.Analytics.SDK
{
    public abstract class DetectorSettings
    {
        /// <summary>
        /// Required.Always makes Json.NET reject input where Engine is missing or null.
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        public string Engine { get; set; }
        [JsonProperty(Required = Required.Always)]
        public float Sensitivity { get; set; }

        protected DetectorSettings()
        {
            Engine = "TelreRex";
            Sensitivity = 0.5f;
        }

        /// <summary>
        /// Both bounds are inclusive: with the 0..1 defaults, 0 and 1 pass and 1.01 throws.
        /// </summary>
        protected static float CheckMinMaxFloatFitting(float value, float minValue = 0.0f, float maxValue = 1.0f)
        {
            if (value < minValue || value > maxValue)
            {
                throw new ArgumentException(string.Format(
                    "Value must be not less than {0} and no more than {1}",
                    minValue, maxValue));
            }
            return value;
        }

        /// <summary>
        /// Width is checked before height, so a bad width throws before height is looked at.
        /// </summary>
        protected static SizeF CheckMinMaxSizeFFitting(SizeF value, float minValue = 0.0f, float maxValue = 1.0f)
        {
            float width = CheckMinMaxFloatFitting(value.Width, minValue, maxValue);
            float height = CheckMinMaxFloatFitting(value.Height, minValue, maxValue);
            return new SizeF(width, height);
        }

        /// <summary>
        /// Each of the four values is checked on its own, so X 0.8 with Width 0.5 passes though the
        /// two sum to 1.3.
        /// </summary>
        protected static RectangleF CheckMinMaxRectFFitting(RectangleF value, float minValue = 0.0f, float maxValue = 1.0f)
        {
            float x = CheckMinMaxFloatFitting(value.X, minValue, maxValue);
            float y = CheckMinMaxFloatFitting(value.Y, minValue, maxValue);
            float width = CheckMinMaxFloatFitting(value.Width, minValue, maxValue);
            float height = CheckMinMaxFloatFitting(value.Height, minValue, maxValue);
            return new RectangleF(x, y, width, height);
        }
    }
}
