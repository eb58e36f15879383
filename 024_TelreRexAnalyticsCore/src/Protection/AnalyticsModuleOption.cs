/*
 * Describes an optional analytics feature as an immutable pair of an engine tag and an
 * option-settings type, mirroring the module identifier but as a separate type. The factories fix
 * the engine to one of the three constant tags and require a DetectorOptionSettings subclass. The
 * constructor stores whatever it is given. Equality, the operators and the hash code compare the
 * engine string and the exact Type together.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace TelreRex.Analytics.Core.Protection
{
    [DebuggerDisplay("{Engine}.{ModuleType.Name}")]
    public readonly struct AnalyticsModuleOption : ILicensed, IEquatable<AnalyticsModuleOption>
    {
        public const string TelreRex = "TelreRex";
        public const string TDiVi = "3DiVi";
        public const string IntLab = "IntLab";

        /// <summary>
        /// T is stored as typeof(T), so options built from a base type and from a derived type stay
        /// distinct.
        /// </summary>
        public static AnalyticsModuleOption NewTelreRex<T>() where T : DetectorOptionSettings
        {
            return new AnalyticsModuleOption(TelreRex, typeof(T));
        }

        public static AnalyticsModuleOption New3DiVi<T>() where T : DetectorOptionSettings
        {
            return new AnalyticsModuleOption(TDiVi, typeof(T));
        }

        public static AnalyticsModuleOption NewIntLab<T>() where T : DetectorOptionSettings
        {
            return new AnalyticsModuleOption(IntLab, typeof(T));
        }

        public string Engine { get; }

        public Type ModuleType { get; }

        public AnalyticsModuleOption(string engine, Type moduleType)
        {
            Engine = engine;
            ModuleType = moduleType;
        }

        /// <summary>
        /// An AnalyticsModule with the same engine and type is still unequal here, because the type
        /// test fails and false is returned.
        /// </summary>
        public override bool Equals(object other)
        {
            if (other is AnalyticsModuleOption module)
            {
                return Equals(module);
            }

            return false;
        }

        public bool Equals(AnalyticsModuleOption other)
        {
            // Ordinal, null-tolerant comparison, so a tag differing only by case is not equal.
            return EqualityComparer<string>.Default.Equals(Engine, other.Engine) &&
                   EqualityComparer<Type>.Default.Equals(ModuleType, other.ModuleType);
        }

        public override int GetHashCode()
        {
            var hashCode = 639813512;
            hashCode = hashCode * -1521134295 + base.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Engine);
            hashCode = hashCode * -1521134295 + EqualityComparer<Type>.Default.GetHashCode(ModuleType);
            return hashCode;
        }

        /// <summary>
        /// == calls the typed Equals directly, so no boxing occurs, and != is simply its negation.
        /// </summary>
        public static bool operator == (AnalyticsModuleOption module1, AnalyticsModuleOption module2)
        {
            return module1.Equals(module2);
        }

        public static bool operator != (AnalyticsModuleOption module1, AnalyticsModuleOption module2)
        {
            return !(module1 == module2);
        }
    }
}
