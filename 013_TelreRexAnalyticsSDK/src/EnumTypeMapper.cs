/*
 * Builds a two-way lookup between the members of an enum-like struct and the types named by a link
 * attribute on those members. It finds them by scanning the struct's public static fields with
 * reflection, once per mapper instance. Two concrete mappers pair the same detector enum with
 * different attribute kinds, and a static helper hands out fresh mappers.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using TelreRex.Analytics.SDK;

namespace TelreRex.Analytics.SDK
{
    public abstract class EnumTypeMapper<TEnum, TType, TAttribute> where TEnum : struct
                                                                   where TType : class
                                                                   where TAttribute : LinkAttribute
    {
        private readonly Dictionary<Type, TEnum> _typeToEnum = new Dictionary<Type, TEnum>();
        private readonly Dictionary<TEnum, Type> _enumToType = new Dictionary<TEnum, Type>();
        /// <summary>
        /// Members without the attribute are skipped. A type linked from two members, or one member
        /// value reached twice, makes Dictionary.Add throw, so construction fails.
        /// </summary>
        protected EnumTypeMapper()
        {
            Type enumType = typeof(TEnum);

            System.Reflection.FieldInfo[] fields = enumType.GetFields(
                System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);

            foreach (System.Reflection.FieldInfo enumValue in fields)
            {
                TEnum detectorType = (TEnum)enumValue.GetValue(enumType);
                TAttribute settingsAttribute = enumValue.GetCustomAttribute<TAttribute>();

                if (settingsAttribute != null)
                    Add(settingsAttribute.Type, detectorType);
            }
        }

        private void Add(Type settingsType, TEnum detectorType)
        {
            _typeToEnum.Add(settingsType, detectorType);
            _enumToType.Add(detectorType, settingsType);
        }

        public bool TryGetType(Type settingsType, out TEnum detectorType)
        {
            return _typeToEnum.TryGetValue(settingsType, out detectorType);
        }

        public bool TryGetType(TEnum detectorType, out Type settingsType)
        {
            return _enumToType.TryGetValue(detectorType, out settingsType);
        }

        /// <summary>
        /// Unlike TryGetType, this throws an ArgumentException naming the engine and the type's
        /// Name when the type has no linked member.
        /// </summary>
        public TEnum GetDetectorType(string engine, Type moduleType)
        {
            if (!TryGetType(moduleType, out var result))
                throw new ArgumentException($"Unknown analytics module! {engine} {moduleType.Name}", nameof(moduleType));

            return result;
        }


    }

    public class DetectorMapping : EnumTypeMapper<AnalyticsDetectorType, DetectorSettings, SettingsLinkAttribute>
    {
        public readonly string MappingName = "DetectorType";

    }

    public class DrawDetectorMapping : EnumTypeMapper<AnalyticsDetectorType, DrawableDetectorSettings, DrawSettingsLinkAttribute>
    {
        public readonly string MappingName = "SettingsName";
    }



    public static class DetectorHelper
    {
        /// <summary>
        /// Each access builds a new mapper, so the reflection scan runs again every time.
        /// </summary>
        public static DetectorMapping             FullSettings => new DetectorMapping();
        public static DrawDetectorMapping DrawSettings => new DrawDetectorMapping();
        
    }


}
