/*
 * Holds the folders a user picked for snapshots, MKV exports, reports and maps as a data contract
 * that travels with the settings. Every setter goes through SetProperty, so bound views are
 * notified of changes.
 */
using System.Runtime.Serialization;

using TelreRex.Client.SDK;

namespace TelreRex.Client.Models
{
    /// <summary>
    /// Store user paths in settings.
    /// </summary>
    [DataContract(Namespace = "")]
    public class PathsSettings : NotifyObject
    {
        private string _snapshotPath;
        private string _exportMkvPath;
        private string _reportPath;
        private string _mapPath;

        /// <summary>
        /// EmitDefaultValue = false leaves unset (null) paths out of the serialized output, so they
        /// read back as null.
        /// </summary>
        [DataMember(Name = "SnapshotPath", EmitDefaultValue = false)]
        public string SnapshotPath
        {
            get => _snapshotPath;
            set => SetProperty(ref _snapshotPath, value);
        }

        /// <summary>
        /// The serialized name is spelled "ExportMKVPath", unlike the field; changing Name would
        /// stop previously saved values from mapping to this property.
        /// </summary>
        [DataMember(Name = "ExportMKVPath", EmitDefaultValue = false)]
        public string ExportMKVPath
        {
            get => _exportMkvPath;
            set => SetProperty(ref _exportMkvPath, value);
        }

        [DataMember(Name = "ReportPath", EmitDefaultValue = false)]
        public string ReportPath
        {
            get => _reportPath;
            set => SetProperty(ref _reportPath, value);
        }

        [DataMember(Name = "MapPath", EmitDefaultValue = false)]
        public string MapPath
        {
            get => _mapPath;
            set => SetProperty(ref _mapPath, value);
        }
    }
}
