/*
 * Parses two JSON text messages with DataContractJsonSerializer: a free-IP scan result and a list
 * of ONVIF probe matches. Each constructor deserializes into a nested data-contract class and maps
 * it into public values. It wraps any failure, including address parse errors, in
 * NetworkProtocolException so that callers see one exception type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.IO;
using System.Net;
using System.Text;
using System.Runtime.Serialization;

namespace TelreRex
{
    class ScanFreeIpResult : TextMessage
    {
        public IPAddress FirstIPAddress;
        public IPAddress LastIPAddress;
        public int PrefixLength;
        public IPAddress[] FreeAddresses;
        public bool IsInvalid { get; }

        /// <summary>
        /// A netIPAddress of "Invalid" marks a result without a network. In that case IsInvalid is
        /// set, both bounds are IPAddress.None, FreeAddresses is empty and PrefixLength stays 0.
        /// </summary>
        public ScanFreeIpResult(string json) : base(json)
        {
            try
            {
                using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(json)))
                {
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(PingResultPacket));
                    var packet = serializer.ReadObject(stream) as PingResultPacket;

                    if (packet.NetIPAddress == "Invalid")
                    {
                        FirstIPAddress = IPAddress.None;
                        LastIPAddress = IPAddress.None;
                        FreeAddresses = new IPAddress[0];
                        IsInvalid = true;
                        return;
                    }

                    FirstIPAddress = IPAddress.Parse(packet.FirstIPAddress);
                    LastIPAddress = IPAddress.Parse(packet.LastIPAddress);
                    PrefixLength = packet.PrefixLength;
                    var netMask = IPAddress.Parse(packet.NetIPAddress);
                    var netMaskBytes = netMask.GetAddressBytes();
                    FreeAddresses = packet.FreeAddresses.Select((item => {
                        var bytes = BitConverter.GetBytes(item);
                        // обратный порядок байт относительно BigEndian
                        var ip = new byte[netMaskBytes.Length];
                        netMaskBytes.CopyTo(ip, 0);
                        // The loop stops at whichever array runs out first, so with a 16-byte IPv6
                        // network only the last four bytes are touched.
                        for (int i = 0, j = ip.Length - 1; i < bytes.Length && j >= 0; i++, j--)
                        {
                            ip[j] |= bytes[i];
                        }
                        return new IPAddress(ip);
                    })).ToArray();
                }
            }
            catch (Exception e)
            {
                throw new Networking.NetworkProtocolException("Parse PingResult error", e);
            }
        }

        /// <summary>
        /// JSON shape of the scan result; the member names map the keys, including the capitalised
        /// FreeAddresses key.
        /// </summary>
        [DataContract]
        public class PingResultPacket
        {
            [DataMember(Name = "netIPAddress")] public string NetIPAddress;
            [DataMember(Name = "firstIPAddress")] public string FirstIPAddress;
            [DataMember(Name = "lastIPAddress")] public string LastIPAddress;
            [DataMember(Name = "prefixLength")] public int PrefixLength;
            [DataMember(Name = "FreeAddresses")] public int[] FreeAddresses;
        }
    }

    class DiscoveredOnvifCameras : TextMessage
    {
        public DiscoveredOnvifCameras(string json) : base(json)
        {
            try
            {
                using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(json)))
                {
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(OnvifProbeMatches));
                    var probeMatches = serializer.ReadObject(stream) as OnvifProbeMatches;
                    // Names are URL-decoded before use, and the other fields are passed through
                    // unchanged.
                    Cameras = probeMatches.Matches.Select(item => new DiscoveredOnvifCamera(item.Address, item.Port, WebUtility.UrlDecode(item.Name), item.HwAddr, item.HwConflict, item.CamIndex, item.ErrorCode)).ToArray();
                }
            }
            catch (Exception e)
            {
                throw new Networking.NetworkProtocolException("Parse DiscoveredOnvifCameras error", e);
            }
        }
        public IReadOnlyList<DiscoveredOnvifCamera> Cameras { get; }

        [DataContract]
        public class OnvifProbeMatches
        {
            [DataMember(Name = "onvifProbeMatches")] public OnvifProbeMatch[] Matches;
        }

        /// <summary>
        /// One probe match; the JSON keys camno_enabled and makestroubles fill CamIndex and
        /// ErrorCode.
        /// </summary>
        [DataContract]
        public class OnvifProbeMatch
        {
            [DataMember(Name = "address")] public string Address;
            [DataMember(Name = "port")] public int Port;
            [DataMember(Name = "name")] public string Name;
            [DataMember(Name = "hwaddr")] public string HwAddr;
            [DataMember(Name = "hwconflict")] public bool HwConflict;
            [DataMember(Name = "camno_enabled")] public int CamIndex;
            [DataMember(Name = "makestroubles")] public int ErrorCode;
        }
    }
}
