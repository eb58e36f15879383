/*
 * Holds the settings for the RcShift detector: an AccTime value and a list of anchor rectangles.
 * Each anchor assigned through Anchors is rebuilt with its ID kept, and its X, Y, Width and Height
 * are each checked against [0, 1] by the inherited CheckMinMaxFloatFitting.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace TelreRex.Analytics.SDK
{
    /// <summary>
    /// Параметры детектора RCShift
    /// </summary>
    public class RcShiftDetectorSettings : DetectorSettings
    {
        #region Private Properties
        IReadOnlyList<AnchorRectangle> _anchors;
        #endregion Private Properties
        #region Methods
        /// <summary>
        /// Ф-я проверяет, чтобы значения принадлежали [minValue, maxValue]
        /// </summary>
        protected static AnchorRectangle CheckMinMaxAnchorRectangleFitting(AnchorRectangle value, float minValue = 0.0f, float maxValue = 1.0f)
        {
            float x = CheckMinMaxFloatFitting(value.X, minValue, maxValue);
            float y = CheckMinMaxFloatFitting(value.Y, minValue, maxValue);
            float width = CheckMinMaxFloatFitting(value.Width, minValue, maxValue);
            float height = CheckMinMaxFloatFitting(value.Height, minValue, maxValue);
            // The method builds a new AnchorRectangle with the same ID instead of writing to the
            // one passed in.
            return new AnchorRectangle(value.ID, x, y, width, height);
        }
        /// <summary>
        /// Ф-я проверяет, чтобы значения принадлежали [minValue, maxValue]
        /// </summary>
        protected static IReadOnlyList<AnchorRectangle> CheckMinMaxAnchorRectanglesFitting(IReadOnlyList<AnchorRectangle> value, float minValue = 0.0f, float maxValue = 1.0f)
        {
            // ToArray stores a snapshot, so later changes to the caller's list do not reach
            // _anchors, and a null list makes Select throw.
            return value.Select(x => CheckMinMaxAnchorRectangleFitting(x, minValue, maxValue)).ToArray();
        }
        #endregion Methods

        #region Public Properties
        public int AccTime { get; set; }
        /// <summary>
        /// Точки якорей в нормированном формате [0,1]
        /// </summary>
        public IReadOnlyList<AnchorRectangle> Anchors 
        {
            get { return _anchors; }
            set { _anchors = CheckMinMaxAnchorRectanglesFitting(value, 0.0f, 1.0f); } 
        }
        #endregion Public Properties

        #region Constructors
        /// <summary>
        /// Конструктор
        /// </summary>
        public RcShiftDetectorSettings()
        {
            // AccTime is stored without any range check.
            AccTime = 1;
            // The empty list becomes an empty array, so Anchors is not null after construction.
            Anchors = new List<AnchorRectangle>();
        }
        #endregion
    }
}
