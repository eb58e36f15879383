/*
 * Identifies an analytics module as an immutable pair of an engine tag and the settings type that
 * configures it. The generic factories fix the engine to one of the three constant tags and limit
 * the type to DetectorSettings subclasses. The public constructor accepts any string and Type
 * without checks. Equality, the operators and the hash code all rest on that same pair.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace TelreRex.Analytics.Core.Protection
{
    [DebuggerDisplay("{Engine}.{ModuleType.Name}")]
    public readonly struct AnalyticsModule : ILicensed, IEquatable<AnalyticsModule>
    {
        public const string TelreRex = "TelreRex";
        public const string TDiVi = "3DiVi";
        public const string IntLab = "IntLab";

        /// <summary>
        /// typeof(T) records the exact closed type, so a subclass of a settings type gives a
        /// different module that is not equal to this one.
        /// </summary>
        public static AnalyticsModule NewTelreRex<T>() where T : DetectorSettings
        {
            return new AnalyticsModule(TelreRex, typeof(T));
        }

        public static AnalyticsModule New3DiVi<T>() where T : DetectorSettings
        {
            return new AnalyticsModule(TDiVi, typeof(T));
        }

        public static AnalyticsModule NewIntLab<T>() where T : DetectorSettings
        {
            return new AnalyticsModule(IntLab, typeof(T));
        }

        public string Engine { get; }

        public Type ModuleType { get; }

        /// <summary>
        /// Nothing is validated: a null or unknown engine string is stored as given, and
        /// default(AnalyticsModule) leaves both properties null.
        /// </summary>
        public AnalyticsModule(string engine, Type moduleType)
        {
            Engine = engine;
            ModuleType = moduleType;
        }

        public override bool Equals(object other)
        {
            if (other is AnalyticsModule module)
            {
                return Equals(module);
            }

            return false;
        }

        public bool Equals(AnalyticsModule other)
        {
            // The default comparers accept nulls, so two default instances are equal. String
            // matching is ordinal and case-sensitive, so the same tag in a different case counts
            // as a different engine.
            return EqualityComparer<string>.Default.Equals(Engine, other.Engine) &&
                   EqualityComparer<Type>.Default.Equals(ModuleType, other.ModuleType);
        }

        public override int GetHashCode()
        {
            // Each part is mixed in by a multiply-and-add step, and any overflow wraps around in
            // C#'s default unchecked context.
            var hashCode = 639813512;
            hashCode = hashCode * -1521134295 + base.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Engine);
            hashCode = hashCode * -1521134295 + EqualityComparer<Type>.Default.GetHashCode(ModuleType);
            return hashCode;
        }

        public static bool operator == (AnalyticsModule module1, AnalyticsModule module2)
        {
            return module1.Equals(module2);
        }

        public static bool operator != (AnalyticsModule module1, AnalyticsModule module2)
        {
            return !(module1 == module2);
        }
    }
}
