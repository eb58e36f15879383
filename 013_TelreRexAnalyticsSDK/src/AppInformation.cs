/*
 * Reports build details of the running program from attributes on the entry assembly, read once
 * into a lazily built dictionary that every Create call shares. Missing or empty values come back
 * as "unknown", so instances from Create never hold null or empty strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;

namespace TelreRex.Analytics.SDK
{
    public sealed class AppInformation
    {
        public string ProductVersion { get; }
        public string BuildTime { get; }
        public string Branch { get; }
        public string Hash { get; }

        /// <summary>
        /// Private, but marked for Json.NET, which matches parameter names to JSON keys so the
        /// get-only properties can be restored on reading.
        /// </summary>
        [JsonConstructor]
        private AppInformation(string productVersion, string buildTime, string branch, string hash)
        {
            ProductVersion = productVersion;
            BuildTime = buildTime;
            Branch = branch;
            Hash = hash;
        }

        public static AppInformation Create()
        {
            return new AppInformation(Get("AssemblyFileVersion"), Get("BuildTimestamp"), Get("CommitBranch"), Get("CommitHash"));
        }

        private static string Get(string key)
        {
            var value = Metadata.Value.GetValueOrDefault(key, "unknown");
            return string.IsNullOrEmpty(value) ? "unknown" : value;
        }

        private static readonly Lazy<Dictionary<string, string>> Metadata = new(() =>
        {
            var entryAssembly = Assembly.GetEntryAssembly();
            var dictionary = entryAssembly?.GetCustomAttributes<AssemblyMetadataAttribute>().ToDictionary(x => x.Key, x => x.Value) ?? new Dictionary<string, string>();
            var fileVersion = entryAssembly?.GetCustomAttributes<AssemblyFileVersionAttribute>().FirstOrDefault();
            dictionary.Add("AssemblyFileVersion", fileVersion?.Version ?? "0.0.0.0");
            return dictionary;
        });
    }
}
