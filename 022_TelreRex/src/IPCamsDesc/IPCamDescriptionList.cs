/*
 * Holds the camera descriptions read by a single shared instance, along with a table that maps old
 * model indexes to current ones. The instance is built lazily on the first access of Instance, and
 * other threads wait for that one load to finish.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace TelreRex.IPCamsDesc
{
    internal class IPCamDescriptionList : IEnumerable<IPCamDescription>
    {
        public IPCamDescription this[IPCamModelType model]
        {
            get
            {
                // Linear search by index; returns null when no description has that index.
                return list.FirstOrDefault(desc => desc.Index == (int)model);
            }
        }

        public static IPCamDescriptionList Instance
        {
            get { return _instance.Value; }
        }

        public IPCamDescriptionList()
        {
            // Reads without an error reporter.
            IPCamDescriptionsReader.Read(out list, out oldModelTable, null);
        }

        public const int IPCamIndexOffset = 8191;

        public static bool IsRTSP_H264(IPCamModelType value)
        {
            // Model values at or above the offset are treated as RTSP H.264 models.
            return ((int)value) >= IPCamDescriptionList.IPCamIndexOffset;
        }

        public IEnumerator<IPCamDescription> GetEnumerator()
        {
            return this.list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.list.GetEnumerator();
        }

        /// <summary>
        /// Example: with the table {5: 20}, 5 becomes 20 and 7 stays 7.
        /// </summary>
        public int Translate(int index)
        {
            if (oldModelTable.TryGetValue(index, out var newModelIndex))
            {
                return newModelIndex;
            }

            return index;
        }

        private readonly List<IPCamDescription> list;

        private readonly Dictionary<int, int> oldModelTable;
        
        public const int XmRegD1Index = 14772;
        public const int XmRegAHDIndex = 15467;
        public const int XmRegD1Channel = 15163;
        public const int XmRegAHDChannel = 16382;
        public const int DAHUARegIndex = 16476;
        public const int DAHUARegChannelIndex = 16505;
        public const int DominationDahuaEncoderIndex = 18719;
        public const int DominationDahuaChannelIndex = 18720;

        /// <summary>
        /// Lazy creates the list through its public parameterless constructor.
        /// </summary>
        private static readonly Lazy<IPCamDescriptionList> _instance
            = new Lazy<IPCamDescriptionList>(LazyThreadSafetyMode.ExecutionAndPublication);
    }
}
