/*
 * Settings objects for each analytics detector, all derived from one abstract base that holds the
 * engine name and sensitivity and supplies the range checks the subclasses call from their
 * setters. Each validated setter stores a value only after its check passes, so a rejected
 * assignment throws ArgumentException and leaves the old value in place. Sizes and levels are
 * frame fractions in [0, 1]. Constructors assign defaults through the same setters, so defaults
 * pass the same checks as caller input. TimeSpan and list properties are stored as given.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace TelreRex.Analytics.SDK.Types
{
    /// <summary>
    /// Base for every detector's settings. Each subclass constructor runs this one first, so Engine
    /// and Sensitivity always start at "TelreRex" and 0.5.
    /// </summary>
    public abstract class DetectorSettings
    {
        private float _sensitivity;
        private string _engine;

        public string Engine
        {
            get => _engine;
            set
            {
                // Only the exact empty string is rejected; null and whitespace-only names are
                // stored.
                if (value == string.Empty)
                    throw new ArgumentException("Engine name cannot be an empty string");

                _engine = value;
            }
        }

        public float Sensitivity
        {
            get => _sensitivity;
            // Accepts 0.0 through 1.0 inclusive: 1.0 is stored, while 1.01 throws and the previous
            // value stays. NaN fails neither comparison in the check, so it is stored.
            set => _sensitivity = CheckMinMaxFloatFitting(value);
        }

        public DetectorSettings()
        {
            Engine = "TelreRex";
            Sensitivity = 0.5f;
        }
        
        /// <summary>
        /// Checks width and height separately against the same bounds and returns the value
        /// unchanged, so a setter can assign the result directly. For example, (0.5, 1.2) throws
        /// because the height exceeds 1.0. Every caller here uses the default bounds.
        /// </summary>
        protected SizeF CheckMinMaxSizeFFitting(SizeF value, float minValue = 0.0f, float maxValue = 1.0f)
        {
            if (value.Width < minValue ||
                value.Width > maxValue ||
                value.Height < minValue ||
                value.Height > maxValue)
            {
                throw new ArgumentException($"Value must be not less than 0.0 and no more than 1.0");
            }

            return value;
        }

        /// <summary>
        /// Scalar form of the size check; both bounds are inclusive, so 0.0 and 1.0 pass.
        /// </summary>
        protected float CheckMinMaxFloatFitting(float value, float minValue = 0.0f, float maxValue = 1.0f)
        {
            if (value < minValue  || 
                value > maxValue)
            {
                throw new ArgumentException($"Value must be not less than 0.0 and no more than 1.0");
            }

            return value;
        }
    }

    public class MotionDetectorSettings : DetectorSettings
    {
        private float _alarmLevel;
        private SizeF _minObjectSize;
        private SizeF _maxObjectSize;
        
       
        /// <summary>
        /// Процент площади кадра
        /// </summary>
        public float AlarmLevel
        {    
            get => _alarmLevel;
            // Uses the same [0, 1] check as Sensitivity, so the default 0.1 is one tenth of the
            // range.
            set => _alarmLevel = CheckMinMaxFloatFitting(value);
        }

        public SizeF MinObjectSize
        {
            get => _minObjectSize;
            set => _minObjectSize = CheckMinMaxSizeFFitting(value);
        }

        public SizeF MaxObjectSize
        {
            get => _maxObjectSize;
            set => _maxObjectSize = CheckMinMaxSizeFFitting(value);
        }

        /// <summary>
        /// Min and max sizes are validated independently; nothing here stops MinObjectSize from
        /// exceeding MaxObjectSize.
        /// </summary>
        public MotionDetectorSettings() : base()
        {
            AlarmLevel = 0.1f;
            MinObjectSize = new SizeF(0.05f, 0.05f);
            MaxObjectSize = new SizeF(0.5f, 0.5f);
        }
    }

    /// <summary>
    /// Declares no members, so it carries only the inherited Engine and Sensitivity.
    /// </summary>
    public class SabotageDetectorSettings : DetectorSettings
    {
        
    }

    public class HeatmapDetectorSettings : DetectorSettings
    {
        private SizeF _minObjectSize;
        private SizeF _maxObjectSize;

        /// <summary>
        /// These three spans are unchecked, so zero or negative values are stored.
        /// </summary>
        public TimeSpan RealtimePeriod { get; set; }
        public TimeSpan RealtimeFrequency { get; set; }
        public TimeSpan StorePeriod { get; set; }


        public SizeF MinObjectSize
        {
            get => _minObjectSize;
            set => _minObjectSize = CheckMinMaxSizeFFitting(value);
        }

        public SizeF MaxObjectSize
        {
            get => _maxObjectSize;
            set => _maxObjectSize = CheckMinMaxSizeFFitting(value);
        }

        /// <summary>
        /// Defaults are a one-hour realtime period, a one-second frequency, a one-minute store
        /// period, and object sizes from 0.05 to 0.5 of the frame.
        /// </summary>
        public HeatmapDetectorSettings() : base()
        {
            RealtimePeriod = TimeSpan.FromHours(1);
            RealtimeFrequency = TimeSpan.FromSeconds(1);
            StorePeriod = TimeSpan.FromMinutes(1);
            MinObjectSize = new SizeF(0.05f, 0.05f);
            MaxObjectSize = new SizeF(0.5f, 0.5f);
        }
    }

    public class IntrusionDetectorSettings : DetectorSettings
    {
        private SizeF _minObjectSize;
        private SizeF _maxObjectSize;
        
        /// <summary>
        /// Each Polygon checks its own points when they are assigned; this list is not checked and
        /// may be replaced, including with null.
        /// </summary>
        public IList<Polygon> Areas { get; set; }

        public SizeF MinObjectSize
        {
            get => _minObjectSize;
            set => _minObjectSize = CheckMinMaxSizeFFitting(value);
        }

        public SizeF MaxObjectSize
        {
            get => _maxObjectSize;
            set => _maxObjectSize = CheckMinMaxSizeFFitting(value);
        }

        /// <summary>
        /// Leaving out ': base()' changes nothing, because C# calls the parameterless base
        /// constructor implicitly.
        /// </summary>
        public IntrusionDetectorSettings()
        {
            Areas = new List<Polygon>();
            MinObjectSize = new SizeF(0.05f, 0.05f);
            MaxObjectSize = new SizeF(0.5f, 0.5f);
        }
    }

    public class CounterDetectorSettings : DetectorSettings
    {
        private SizeF _averageObjectSize;

        /// <summary>
        /// Линия, пересекая которую человек считается вошедшим или вышедшим, определяется параметрами detector.counter.*.line,
        /// где line это начало и конец линии, определяются в относительных координатах.
        /// При вычислении вход и выход определяется для моментов, когда отслеживаемый объект пересекает <b>одну из</b> линий:
        /// если объект прогнозируется как вошедший(<b>выходит за верхний левый конец</b> линии),
        /// счетчик объектов вошедших увеличивается на 1, если объект прогнозируется как вышедший(<b>выходит за правый нижний конец</b> линии),
        /// счетчик объектов <see cref="CounterIntervalReport.IntervalOutCount"/> увеличивается на 1.
        /// 
        /// Эти конфигурационные параметры определяют линию для подсчёта объектов,
        /// пересекающих ее – <see cref="CounterDetectorSettings.CounterLine"/>.
        /// 
        /// Параметр <see cref="CounterDetectorSettings.AverageObjectSize"/> предназначен для
        /// указания приблизительного размера объекта. Параметры ввода выражаются
        /// в относительных координатах и должны иметь значения в диапазоне [0.0, 1.0].
        /// Для параметра AverageObjectSize первое значение задает ширину средней области
        /// объекта, а второе - его высоту.
        /// По умолчанию объекты меньшего размера (в каждом из направлений)
        /// не учитываются в подсчете.
        /// </summary>
        public Polyline CounterLine { get; set; }


        public SizeF AverageObjectSize
        {
            get => _averageObjectSize;
            // Validated like the other sizes; the default is 0.1 by 0.1 of the frame.
            set => _averageObjectSize = CheckMinMaxSizeFFitting(value);
        }

        public CounterDetectorSettings() : base()
        {
            // The default line runs across the middle of the frame, from (0, 0.5) to (1, 0.5). The
            // Polyline setter validates both points.
            CounterLine = new Polyline
            {
                Points = new[]
                {
                    new PointF(0.0f, 0.5f),
                    new PointF(1.0f, 0.5f),
                }
            };
            AverageObjectSize = new SizeF(0.1f, 0.1f);
        }
    }

    public class CrossLineDetectorSettings : DetectorSettings
    {
        private SizeF _minObjectSize;
        private SizeF _maxObjectSize;

        public IList<Polyline> Lines { get; set; }

        public SizeF MinObjectSize
        {
            get => _minObjectSize;
            set => _minObjectSize = CheckMinMaxSizeFFitting(value);
        }

        public SizeF MaxObjectSize
        {
            get => _maxObjectSize;
            set => _maxObjectSize = CheckMinMaxSizeFFitting(value);
        }

        public CrossLineDetectorSettings() : base()
        {
            // Starts empty, so no lines exist until a caller adds them.
            Lines = new List<Polyline>();
            MinObjectSize = new SizeF(0.05f, 0.05f);
            MaxObjectSize = new SizeF(0.5f, 0.5f);
        }
    }

    public class ObjectLeftDetectorSettings : DetectorSettings
    {
        private SizeF _minObjectSize;
        private SizeF _maxObjectSize;

        public TimeSpan MinimumTime { get; set; }

        public SizeF MinObjectSize
        {
            get => _minObjectSize;
            set => _minObjectSize = CheckMinMaxSizeFFitting(value);
        }

        public SizeF MaxObjectSize
        {
            get => _maxObjectSize;
            set => _maxObjectSize = CheckMinMaxSizeFFitting(value);
        }

        public ObjectLeftDetectorSettings() : base()
        {
            // The minimum time is unchecked; the default is 60 seconds.
            MinimumTime = TimeSpan.FromSeconds(60);
            MinObjectSize = new SizeF(0.05f, 0.05f);
            MaxObjectSize = new SizeF(0.5f, 0.5f);
        }
    }

    public class ObjectRemovedDetectorSettings : DetectorSettings
    {
        private SizeF _minObjectSize;
        private SizeF _maxObjectSize;

        public TimeSpan MinimumTime { get; set; }

        public SizeF MinObjectSize
        {
            get => _minObjectSize;
            set => _minObjectSize = CheckMinMaxSizeFFitting(value);
        }

        public SizeF MaxObjectSize
        {
            get => _maxObjectSize;
            set => _maxObjectSize = CheckMinMaxSizeFFitting(value);
        }

        public ObjectRemovedDetectorSettings() : base()
        {
            // Same shape as ObjectLeftDetectorSettings, but the default minimum time is 10
            // seconds.
            MinimumTime = TimeSpan.FromSeconds(10);
            MinObjectSize = new SizeF(0.05f, 0.05f);
            MaxObjectSize = new SizeF(0.5f, 0.5f);
        }
    }


    public class FaceDetectorSettings : DetectorSettings
    {
        private SizeF _minFaceSize;
        private SizeF _maxFaceSize;

        public SizeF MinFaceSize
        {
            get => _minFaceSize;
            // Face sizes use the same [0, 1] check as object sizes elsewhere.
            set => _minFaceSize = CheckMinMaxSizeFFitting(value);
        }

        public SizeF MaxFaceSize
        {
            get => _maxFaceSize;
            set => _maxFaceSize = CheckMinMaxSizeFFitting(value);
        }

        public FaceDetectorSettings() : base()
        {
            MinFaceSize = new SizeF(0.05f, 0.05f);
            MaxFaceSize = new SizeF(0.5f, 0.5f);
        }
    }

    public class FireDetectorSettings : DetectorSettings
    {
        public TimeSpan AlarmTime { get; set; }

        public FireDetectorSettings() : base()
        {
            // The alarm time is unchecked; the default is 10 seconds, the same as
            // SmokeDetectorSettings.
            AlarmTime = TimeSpan.FromSeconds(10);
        }
    }

    public class SmokeDetectorSettings : DetectorSettings
    {
        public TimeSpan AlarmTime { get; set; }
        public SmokeDetectorSettings() : base()
        {
            AlarmTime = TimeSpan.FromSeconds(10);
        }
    }
}
