using System;
using System.Collections.Generic;
using Newtonsoft.Json;


namespace TelreRex.Analytics.SDK {
    public abstract class BaseServerSettingsResponse {
        /// <summary>
        /// Discriminator name; each subclass constructor fixes DerivedType to its own class name.
        /// </summary>
        public const string SettingTypeJsonPropertyName = "derivedType";
        /// <summary>
        /// Settings sending method options
        /// </summary>
        [JsonProperty(SettingTypeJsonPropertyName)] 
        public string DerivedType { get; protected set; }

        /// <summary>
        /// No JsonProperty, so the name follows the serializer's naming strategy.
        /// </summary>
        public DateTime TimeStamp { get; set; }
    }

    /// <summary>
    /// The response containing all current platform settings (hardware settings are not supported now).
    /// </summary>
    public class ServerSettingsResponse : BaseServerSettingsResponse {
        public ServerSettingsResponse() => DerivedType = nameof(ServerSettingsResponse);
    }

    /// <summary>
    /// A response containing settings only for analytics detectors. <br />
    /// It is important not to mix it with <see cref="DetectorSettings"/>, which is a part of <see cref="ChannelSettingsBase"/>.
    /// </summary>
    public class ChannelsServerSettingsResponse : BaseServerSettingsResponse {
        public ChannelsServerSettingsResponse() => DerivedType = nameof(ChannelsServerSettingsResponse);
    }

    /// <summary>
    /// Conditions has a private setter, so only deserialization can fill it.
    /// </summary>
    public class ClassCountingConditionsSettingsResponse : BaseServerSettingsResponse
    {
        /// <summary>
        /// List of conditions
        /// </summary>
        [JsonProperty("conditions")]
        public IReadOnlyList<ClassCountingCondition> Conditions { get; private set; }

        public ClassCountingConditionsSettingsResponse() => DerivedType = nameof(ClassCountingConditionsSettingsResponse);
    }
}
