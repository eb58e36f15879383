/*
 * Parses a JSON message listing PTZ presets for one camera into a zero-based channel ID and an
 * array of PositionPreset values. Any deserialization or mapping failure becomes a
 * NetworkProtocolException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;

using TelreRex.ptz;

namespace TelreRex
{
    class PTZPresets : TextMessage
    {
        public PTZPresets(string json) : base(json)
        {
            try
            {
                using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(json)))
                {
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(DominationPresetsDescription));
                    var dominationPreset = serializer.ReadObject(stream) as DominationPresetsDescription;
                    // Example: a cameraid of 3 becomes ChannelID 2.
                    ChannelID = dominationPreset.CameraId - 1; // чтобы начиналась с нуля
                    Presets = dominationPreset.Presets.Select(item => new PositionPreset(item.Id, item.Name)).ToArray();
                }
            }
            catch (Exception e)
            {
                throw new Networking.NetworkProtocolException("Parse PTZPresets message error", e);
            }
        }        
        public int ChannelID { get; }
        public IReadOnlyList<PositionPreset> Presets { get; }

        /// <summary>
        /// One preset entry keyed by id and name in the JSON; each becomes a PositionPreset with
        /// the same ID and name.
        /// </summary>
        [DataContract]
        public class DominationPresetDescription
        {
            [DataMember(Name = "id")] public int Id;
            [DataMember(Name = "name")] public string Name;            
        }

        /// <summary>
        /// Top-level JSON object holding the 1-based camera number and the preset array.
        /// </summary>
        [DataContract]
        public class DominationPresetsDescription
        {
            [DataMember(Name = "cameraid")] public int CameraId;
            [DataMember(Name = "presets")] public DominationPresetDescription[] Presets;
        }
    }
}
