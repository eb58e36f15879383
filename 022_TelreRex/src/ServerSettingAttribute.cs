/*
 * Marks a property with the server setting name it maps to, plus three encoding and integration
 * flags that default to false.
 */
using System;
using JetBrains.Annotations;

namespace TelreRex
{
    sealed class ServerSettingAttribute : Attribute
    {
        [NotNull]
        public string PropertyName { get; }

        public bool IsEncoding1251 { get; set; } = false;

        public bool IsEncodingUtf8 { get; set; } = false;

        public bool IsIntegration { get; set; } = false;

        public ServerSettingAttribute([NotNull] string propertyName)
        {
            // A null name is rejected at construction, so PropertyName is never null.
            PropertyName = propertyName ?? throw new ArgumentNullException(nameof(propertyName));
        }
    }
}
