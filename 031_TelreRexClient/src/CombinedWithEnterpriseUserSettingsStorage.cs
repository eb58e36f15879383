/*
 * Merges a per-user settings profile with an optional profile built from settings bytes that the
 * enterprise client service supplies, behind one IUserSettingsStorage. Each read goes to the local
 * profile first. When an enterprise profile exists, a section type marked with EnterpriseAttribute
 * is read wholly from it. Properties marked with that attribute anywhere in the section's property
 * graph are copied by name from the enterprise value onto the local value. Writes and removals go
 * to both profiles, while Save and IgnoreSave go to the local one only, and change events from
 * either profile are re-raised with this object as sender.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using TelreRex.Client.Localization;
using TelreRex.Client.Models;
using TelreRex.Client.SDK;

namespace TelreRex.Client
{
    public class CombinedWithEnterpriseUserSettingsStorage : IUserSettingsStorage
    {
        private readonly UserSettingsStorage _localProfile;
        /// <summary>
        /// Null when the enterprise service returned no client settings bytes; members that use it
        /// check for null and then work on the local profile alone.
        /// </summary>
        private readonly EnterpriseSettingsStorage _enterpriseProfile;

        public event EventHandler SettingsChangedFromOutside;
        public event EventHandler BeforeSave;

        public bool IgnoreSave
        {
            get { return _localProfile.IgnoreSave; }
            set { _localProfile.IgnoreSave = value; }
        }

        public CombinedWithEnterpriseUserSettingsStorage(IEnterpriseClientService enterpriseService, ICurrentUser currentUser, AppInformation appInfo, SettingsStorageReporter reporter, DataContractResolver dataContractResolver)
        {
            _localProfile = new UserSettingsStorage(currentUser, appInfo, reporter, dataContractResolver);
            // Outside-change events from both profiles feed one handler, so subscribers see a
            // single event whose sender is this combined storage.
            _localProfile.SettingsChangedFromOutside += OnSettingsChangedFromOutside;
            _localProfile.BeforeSave += LocalProfileOnBeforeSave;

            if (enterpriseService.TryGetClientSettings(out var bytes))
            {
                _enterpriseProfile = new EnterpriseSettingsStorage(bytes, appInfo.Version, reporter, dataContractResolver);
                _enterpriseProfile.SettingsChangedFromOutside += OnSettingsChangedFromOutside;
            }
        }

        /// <summary>
        /// Only the local profile's BeforeSave is relayed; the enterprise profile's BeforeSave is
        /// never subscribed.
        /// </summary>
        private void LocalProfileOnBeforeSave(object sender, EventArgs e)
        {
            BeforeSave?.Invoke(this, EventArgs.Empty);
        }

        public void Dispose()
        {
            _localProfile.BeforeSave -= LocalProfileOnBeforeSave;
            _localProfile.SettingsChangedFromOutside -= OnSettingsChangedFromOutside;
            _localProfile.Dispose();

            if (_enterpriseProfile != null)
            {
                _enterpriseProfile.SettingsChangedFromOutside -= OnSettingsChangedFromOutside;
                _enterpriseProfile.Dispose();
            }
        }

        /// <summary>
        /// Example: with an enterprise profile and a section type whose property P, at any depth,
        /// carries EnterpriseAttribute, both profiles are read and the local value comes back with
        /// P replaced by the enterprise value of P. If no property is marked, the local value is
        /// returned as read.
        /// </summary>
        public T Deserialize<T>(string section, Func<T> defaultValueFactory, string entryName = null)
        {
            var localProfileValue = _localProfile.Deserialize(section, defaultValueFactory, entryName);

            if (_enterpriseProfile == null)
            {
                return localProfileValue;
            }

            // A type marked as a whole, or an array whose element type is marked, is taken
            // entirely from the enterprise profile.
            if (IsEnterpriseSection(typeof(T)))
            {
                return _enterpriseProfile.Deserialize(section, defaultValueFactory, entryName);
            }

            var enterpriseSubSections = GetEnterpriseSubSections(typeof(T), new HashSet<Type>());
            if (enterpriseSubSections.Count == 0)
            {
                return localProfileValue;
            }

            var enterpriseProfileValue = _enterpriseProfile.Deserialize(section, defaultValueFactory, entryName);
            return CombineProfiles(enterpriseProfileValue, localProfileValue, enterpriseSubSections);
        }

        private static bool IsEnterpriseSection(Type t)
        {
            return Attribute.IsDefined(t.IsArray ? t.GetElementType() : t, typeof(EnterpriseAttribute));
        }

        /// <summary>
        /// Changes and returns the local value itself. Each marked property is read from the
        /// enterprise value and written into the local value by name, using the same depth-first
        /// name search in both objects.
        /// </summary>
        private static T CombineProfiles<T>(T enterpriseProfile, T localProfile, IEnumerable<PropertyInfo> enterpriseSubSections)
        {
            foreach (var property in enterpriseSubSections)
            {
                var enterprisePropertyValue = GetPropertyValue(enterpriseProfile, property.Name);
                SetPropertyValue(localProfile, property.Name, enterprisePropertyValue);
            }

            return localProfile;
        }

        /// <summary>
        /// Returns the changed object on success and null when no property of that name is
        /// reachable; the recursion uses that null to go on to the next property.
        /// </summary>
        private static object SetPropertyValue<T>(T section, string propertyName, object newValue)
        {
            var type = section.GetType();
            var propInfo = type.GetProperty(propertyName);
            if (propInfo != null)
            {
                propInfo.SetValue(section, newValue);
                return section;
            }

            var props = type.GetProperties();
            foreach (var prop in props)
            {
                // Indexers, null nested values and values that are the object itself (such as an
                // array's sync root) are skipped.
                if (IsPrimitive(prop) || prop.GetIndexParameters().Length > 0)
                    continue;
                var value = prop.GetValue(section);
                if (value == null || ReferenceEquals(value, section) || SetPropertyValue(value, propertyName, newValue) == null)
                    continue;
                return section;
            }

            return null;
        }

        /// <summary>
        /// A property found directly on the runtime type is returned even if its value is null.
        /// Otherwise the search goes depth-first through non-primitive, non-indexer properties and
        /// returns the first non-null result.
        /// </summary>
        private static object GetPropertyValue<T>(T section, string propertyName)
        {
            var type = section.GetType();
            var propInfo = type.GetProperty(propertyName);
            if (propInfo != null)
            {
                return propInfo.GetValue(section);
            }

            var props = type.GetProperties();
            foreach (var prop in props)
            {
                if (IsPrimitive(prop) || prop.GetIndexParameters().Length > 0)
                {
                    continue;
                }

                var value = prop.GetValue(section);
                if (value == null || ReferenceEquals(value, section))
                {
                    continue;
                }

                var res = GetPropertyValue(value, propertyName);
                if (res != null)
                {
                    return res;
                }
            }

            return null;
        }

        /// <summary>
        /// The attribute is checked before the primitive test, so marked strings and value types
        /// are included. The processed set stops descent into any property type already visited,
        /// which ends recursion on self-referencing types.
        /// </summary>
        private static List<PropertyInfo> GetEnterpriseSubSections(Type t, HashSet<Type> processed)
        {
            var result = new List<PropertyInfo>();
            var properties = t.GetProperties();
            foreach (var property in properties)
            {
                var enterpriseAttribute = (EnterpriseAttribute)property.GetCustomAttribute(typeof(EnterpriseAttribute), false);
                if (enterpriseAttribute != null)
                {
                    result.Add(property);
                }

                if (IsPrimitive(property) || processed.Contains(property.PropertyType))
                {
                    continue;
                }

                processed.Add(property.PropertyType);

                var nested = GetEnterpriseSubSections(property.PropertyType, processed);
                if (nested.Count > 0)
                {
                    result.AddRange(nested);
                }
            }

            return result;
        }

        /// <summary>
        /// Strings and all value types, enums and nullable structs included, count as leaves that
        /// are never descended into.
        /// </summary>
        private static bool IsPrimitive(PropertyInfo prop)
        {
            return prop.PropertyType.IsSubclassOf(typeof(ValueType)) || prop.PropertyType == typeof(string);
        }

        public void Save()
        {
            _localProfile.Save();
        }

        /// <summary>
        /// Every write goes to both profiles, including sections whose values are later read only
        /// from the local one.
        /// </summary>
        public void Serialize<T>(T value, string section, string entryName = null)
        {
            _localProfile.Serialize(value, section, entryName);
            _enterpriseProfile?.Serialize(value, section, entryName);
        }

        public void RemoveSection(string sectionName, string entryName = null)
        {
            _localProfile.RemoveSection(sectionName, entryName);
            _enterpriseProfile?.RemoveSection(sectionName, entryName);
        }

        private void OnSettingsChangedFromOutside(object sender, EventArgs e)
        {
            SettingsChangedFromOutside?.Invoke(this, EventArgs.Empty);
        }
    }
}
