/*
 * Holds the minimum and maximum object sizes for detector settings, in normalized units from 0 to
 * 1. Every assignment to either size passes through the inherited CheckMinMaxSizeFFitting check
 * with bounds 0 and 1. The constructor assigns through the properties, so its defaults pass that
 * check too.
 */
using System.Drawing;
using System.ComponentModel.DataAnnotations;


namespace TelreRex.Analytics.SDK
{
    /// <summary>
    /// Базовый класс настроек детекторов, в котором определяются 
    /// минимальный и максимальный размеры объектов
    /// </summary>
    public abstract class ObjectedBaseDetectorSettings : DetectorSettings, IObjectedSettings
    {
        private SizeF _minObjectSize;
        private SizeF _maxObjectSize;
        public SizeF MinObjectSize
        {
            get { return _minObjectSize; }
            set { _minObjectSize = CheckMinMaxSizeFFitting(value, 0.0f, 1.0f); }
        }
        public SizeF MaxObjectSize
        {
            get { return _maxObjectSize; }
            set { _maxObjectSize = CheckMinMaxSizeFFitting(value, 0.0f, 1.0f); }
        }
        /// <summary>
        /// Конструктор
        /// </summary>
        public ObjectedBaseDetectorSettings()
        {
            // The defaults of 0.1 and 0.5 in each dimension both lie inside [0, 1].
            MinObjectSize = new SizeF(0.1f, 0.1f);
            MaxObjectSize = new SizeF(0.5f, 0.5f);
        }
    }
}
