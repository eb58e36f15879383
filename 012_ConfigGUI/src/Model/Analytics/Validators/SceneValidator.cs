/*
 * Specialises the generic comparison checkers for camera position, field of view, scene speed and
 * scene motion, changing only the error text. Each message names the reference through
 * GetCheckerValueName, so an enum member with a DescriptionAttribute shows that description in
 * sentence case.
 */
using System;
using ConfigGUI.Model.Data;

namespace ConfigGUI.Model.Analytics.Validators
{
    public class CameraViewEqualChecker : EqualChecker<CameraView>
    {
        /// <summary>
        /// The constructors are internal, so these checkers are built only within this assembly.
        /// </summary>
        internal CameraViewEqualChecker(Func<CameraView> inputValue, CameraView checkValue) : base(inputValue, checkValue)
        {
        }

        /// <summary>
        /// Returns the message without testing IsValid; AnalyticsValidator.Check asks only failed
        /// checkers for it.
        /// </summary>
        public override string GetError()
        {
            return $"Положение камеры должно быть = \"{GetCheckerValueName()}\"";
        }

    }

    /// <summary>
    /// Passes for every camera position except the reference.
    /// </summary>
    public class CameraViewNotEqualChecker : NotEqualChecker<CameraView>
    {
        internal CameraViewNotEqualChecker(Func<CameraView> inputValue, CameraView checkValue) : base(inputValue, checkValue)
        {
        }

        public override string GetError()
        {
            return $"Положение камеры не должно быть = \"{GetCheckerValueName()}\"";
        }
    }

    /// <summary>
    /// Passes only when the field of view matches the reference member exactly.
    /// </summary>
    public class CameraFieldOfViewEqualChecker : EqualChecker<CameraFieldOfView>
    {
        internal CameraFieldOfViewEqualChecker(Func<CameraFieldOfView> inputValue, CameraFieldOfView checkValue) : base(inputValue, checkValue)
        {
        }

        public override string GetError()
        {
            return $"Угол обзора камеры должен быть = \"{GetCheckerValueName()}\"";
        }
    }

    public class CameraSpeedEqualChecker : EqualChecker<SceneSpeed>
    {
        internal CameraSpeedEqualChecker(Func<SceneSpeed> inputValue, SceneSpeed checkValue) : base(inputValue, checkValue)
        {
        }

        public override string GetError()
        {
            return $"Скорость движения камеры должна быть = \"{GetCheckerValueName()}\"";
        }
    }

    /// <summary>
    /// Passes when the current speed's underlying value is at most that of the reference, so the
    /// result depends on the numeric order of the SceneSpeed members.
    /// </summary>
    public class CameraSpeedLessOrEqualChecker : LessOrEqualChecker<SceneSpeed>
    {
        internal CameraSpeedLessOrEqualChecker(Func<SceneSpeed> inputValue, SceneSpeed checkValue) : base(inputValue, checkValue)
        {
        }

        public override string GetError()
        {
            return $"Скорость движения камеры должна быть <= \"{GetCheckerValueName()}\"";
        }
    }


    public class CameraSceneMotionEqualChecker : EqualChecker<SceneMotion>
    {
        internal CameraSceneMotionEqualChecker(Func<SceneMotion> inputValue, SceneMotion checkValue) : base(inputValue, checkValue)
        {
        }

        public override string GetError()
        {
            return $"Интенсивность движения камеры должна быть = \"{GetCheckerValueName()}\"";
        }
    }

    /// <summary>
    /// Uses the same ordering rule as the speed check, applied to the numeric values of the
    /// SceneMotion members.
    /// </summary>
    public class CameraSceneMotionLessOrEqualChecker : LessOrEqualChecker<SceneMotion>
    {
        internal CameraSceneMotionLessOrEqualChecker(Func<SceneMotion> inputValue, SceneMotion checkValue) : base(inputValue, checkValue)
        {
        }

        public override string GetError()
        {
            return $"Интенсивность движения камеры должна быть <= \"{GetCheckerValueName()}\"";
        }
    }
}
