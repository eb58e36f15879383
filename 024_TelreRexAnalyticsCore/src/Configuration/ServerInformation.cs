/*
 * Immutable record of a server's license limits: an ID, channel caps, module, option and report
 * tables keyed by enum with int values, an optional expiry and a license type. The parameterless
 * constructor builds a placeholder. The richer overloads chain down to the five-argument one, so
 * its null checks apply to every other instance. Equality and hashing use only the ID, channel
 * cap, expiry, modules and options.
 */
using TelreRex.Analytics.Core.Protection;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelreRex.Analytics.Core.Configuration
{
    public sealed class ServerInformation : IEquatable<ServerInformation>
    {
        public string ServerID { get; }
        public int MaxChannelsCount { get; }
        /// <summary>
        /// Demo status is derived rather than stored: any expiry value, including DateTime.MinValue
        /// from the parameterless constructor, makes the instance a demo, and a null expiry makes
        /// it not one.
        /// </summary>
        public bool IsDemo => ExpiresAt != null;
        public DateTime? ExpiresAt { get; }
        public IReadOnlyDictionary<AnalyticsModule, int> AvailableModules { get; }
        public IReadOnlyDictionary<AnalyticsModuleOption, int> AvailableOptions { get; }
        public int MaxExternalChannelsCount { get; }
        /// <summary>
        /// Initialized here so that constructors that take no reports still leave an empty,
        /// non-null table.
        /// </summary>
        public IReadOnlyDictionary<AnalyticsReportOption, int> AvailableReports { get; } = new Dictionary<AnalyticsReportOption, int>();
        public LicenseType Type { get; }

        /// <summary>
        /// Placeholder with ID "NONE", no channels and empty tables; because ExpiresAt is
        /// DateTime.MinValue, IsDemo reports true, while Type and MaxExternalChannelsCount keep
        /// their default values.
        /// </summary>
        public ServerInformation()
        {
            ServerID = "NONE";
            MaxChannelsCount = 0;
            AvailableModules = new Dictionary<AnalyticsModule, int>();
            AvailableOptions = new Dictionary<AnalyticsModuleOption, int>();
            ExpiresAt = DateTime.MinValue;
        }

        /// <summary>
        /// A null id, module table or option table throws ArgumentNullException, but expiresAt may
        /// be null; reports, external channels and Type keep their defaults here.
        /// </summary>
        public ServerInformation(
            string id,
            int maxChannels,
            IReadOnlyDictionary<AnalyticsModule, int> availableModules,
            IReadOnlyDictionary<AnalyticsModuleOption, int> availableOptions,
            DateTime? expiresAt
        )
        {
            ServerID = id ?? throw new ArgumentNullException(nameof(id));
            MaxChannelsCount = maxChannels;
            AvailableModules = availableModules ?? throw new ArgumentNullException(nameof(availableModules));
            AvailableOptions = availableOptions ?? throw new ArgumentNullException(nameof(availableOptions));
            ExpiresAt = expiresAt;
        }

        /// <summary>
        /// Overload without an external-channel cap; it forwards 0 for that cap to the full
        /// constructor.
        /// </summary>
        public ServerInformation(string id, int maxChannels, IReadOnlyDictionary<AnalyticsModule, int> availableModules,
            IReadOnlyDictionary<AnalyticsModuleOption, int> availableOptions, IReadOnlyDictionary<AnalyticsReportOption, int> availableReports,
            DateTime? expiresAt, LicenseType type)
            : this(id, maxChannels, 0, availableModules, availableOptions, availableReports, expiresAt, type)
        {
        }

        /// <summary>
        /// The five-argument constructor runs first, so its null checks fire before
        /// availableReports is checked; the body then sets the three members that constructor
        /// leaves alone.
        /// </summary>
        public ServerInformation(string id, int maxChannels, int maxExternalChannels, IReadOnlyDictionary<AnalyticsModule, int> availableModules,
            IReadOnlyDictionary<AnalyticsModuleOption, int> availableOptions, IReadOnlyDictionary<AnalyticsReportOption, int> availableReports,
            DateTime? expiresAt, LicenseType type)
            : this(id, maxChannels, availableModules, availableOptions, expiresAt)
        {
            MaxExternalChannelsCount = maxExternalChannels;
            AvailableReports = availableReports ?? throw new ArgumentNullException(nameof(availableReports));
            Type = type;
        }

        #region Equals and HashCode
        /// <summary>
        /// SequenceEqual walks both dictionaries' key/value pairs in enumeration order, so the same
        /// contents enumerated in a different order compare unequal; external channels, reports and
        /// Type are not compared.
        /// </summary>
        public bool Equals(ServerInformation other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            return ServerID == other.ServerID
                && MaxChannelsCount == other.MaxChannelsCount
                && ExpiresAt == other.ExpiresAt
                && AvailableModules.SequenceEqual(other.AvailableModules)
                && AvailableOptions.SequenceEqual(other.AvailableOptions);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj)) return true;
            // Any object that is not a ServerInformation, null included, yields false.
            return obj is ServerInformation other ? Equals(other) : false;
        }

        public override int GetHashCode()
        {
            // unchecked lets the multiply-and-XOR steps wrap on overflow; for example, a running
            // hash of 1 combined with a channel cap of 5 gives 1 * 397 ^ 5 = 392.
            unchecked
            {
                int hash = ServerID.GetHashCode();
                hash = hash * 397 ^ MaxChannelsCount;
                hash = hash * 397 ^ ExpiresAt.GetHashCode();
                hash = hash * 397 ^ AvailableModules.GetHashCode();
                hash = hash * 397 ^ AvailableOptions.GetHashCode();
                return hash;
            }
        }
        #endregion
    }
}
