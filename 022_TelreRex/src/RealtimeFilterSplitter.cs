/*
 * Divides one realtime filter's per-channel modes between two network adapters while keeping
 * existing subscriptions where they are. SplitFilter first walks channels already open in Old1 or
 * Old2, leaving unchanged ones in place and updating a changed mode on the adapter it was on, with
 * the traffic adjusted. It then places channels not yet open on the adapter that
 * AdaptersRestriction allows or, with no restriction, on the one with less estimated traffic. The
 * caller sets the properties first, and traffic figures come from the per-channel statistic lists.
 */
using TelreRex.Messaging;
using TelreRex.Utils;
using System.Collections.Generic;

namespace TelreRex
{
    internal class RealtimeFilterSplitter
    {
        public SetRealtimeFilterCommand Old1 { get; set; }
        public SetRealtimeFilterCommand Old2 { get; set; }

        public int CurrentTraffic1 { get; set; }
        public int CurrentTraffic2 { get; set; }

        public IReadOnlyList<int> MainKeys { get; set; }
        public IReadOnlyList<int> MainDeltas { get; set; }
        public IReadOnlyList<int> SubKeys { get; set; }
        public IReadOnlyList<int> SubDeltas { get; set; }

        public NetworkAdaptersRestriction AdaptersRestriction { get; set; }

        public void SplitFilter(SetRealtimeFilterCommand inputFilter, out SetRealtimeFilterCommand filter1, out SetRealtimeFilterCommand filter2)
        {
            int newTraffic1 = CurrentTraffic1;
            int newTraffic2 = CurrentTraffic2;

            int channelsCount = inputFilter.Channels.Count;
            var channels1 = new RealtimeFilterChannelMode[channelsCount];
            var channels2 = new RealtimeFilterChannelMode[channelsCount];

            ProcessExistedSubscriptions();
            SubscribeNewChannels();

            filter1 = new SetRealtimeFilterCommand(inputFilter.ServerMode, channels1);
            // Only the first filter carries the input ServerMode; the second always uses None.
            filter2 = new SetRealtimeFilterCommand(RealtimeFilterServerMode.None, channels2);

            void ProcessExistedSubscriptions()
            {
                for (int i = 0; i < channelsCount; i++)
                {
                    RealtimeFilterChannelMode mode = inputFilter.Channels[i];

                    // A channel counts as open on an adapter when the old filter has a non-None
                    // mode at that position. Positions past the end of the old list count as
                    // closed.
                    bool opened1 = ArrayHelper.TryGetAt(Old1.Channels, i, out var oldChannel1Mode) && oldChannel1Mode != RealtimeFilterChannelMode.None;
                    bool opened2 = ArrayHelper.TryGetAt(Old2.Channels, i, out var oldChannel2Mode) && oldChannel2Mode != RealtimeFilterChannelMode.None;

                    if (opened1 && mode == oldChannel1Mode)
                    {
                        channels1[i] = mode;
                    }
                    else if (opened2 && mode == oldChannel2Mode)
                    {
                        channels2[i] = mode;
                    }
                    else
                    {
                        // A changed channel stays on the adapter it was on, preferring adapter 1
                        // if it was open on both. Its old traffic is subtracted there, and unless
                        // the new mode is None, the new traffic is added back.
                        if (opened1)
                        {
                            newTraffic1 -= CalcChannelTraffic(i, oldChannel1Mode);
                        }
                        else if (opened2)
                        {
                            newTraffic2 -= CalcChannelTraffic(i, oldChannel2Mode);
                        }

                        if (mode != RealtimeFilterChannelMode.None)
                        {
                            if (opened1)
                            {
                                channels1[i] = mode;
                                newTraffic1 += CalcChannelTraffic(i, mode);
                            }
                            else if (opened2)
                            {
                                channels2[i] = mode;
                                newTraffic2 += CalcChannelTraffic(i, mode);
                            }
                        }
                    } 
                }
            }

            // This runs after existing channels are placed, so it only assigns channels still None
            // on both sides. Each assignment updates the totals used for the next choice.
            void SubscribeNewChannels()
            {
                for (int i = 0; i < channelsCount; i++)
                {
                    RealtimeFilterChannelMode mode = inputFilter.Channels[i];

                    if (mode != RealtimeFilterChannelMode.None
                        && channels1[i] == RealtimeFilterChannelMode.None
                        && channels2[i] == RealtimeFilterChannelMode.None)
                    {
                        if (SelectAdapter1())
                        {
                            channels1[i] = mode;
                            newTraffic1 += CalcChannelTraffic(i, mode);
                        }
                        else
                        {
                            channels2[i] = mode;
                            newTraffic2 += CalcChannelTraffic(i, mode);
                        }
                    }
                }
            }

            bool SelectAdapter1()
            {
                // Ties go to adapter 2. For example, totals of 100 and 80 with a 30-unit channel
                // pick adapter 2 (now 110), and a following 10-unit channel then picks adapter 1.
                return AdaptersRestriction switch
                {
                    NetworkAdaptersRestriction.OnlySecondary => false,
                    NetworkAdaptersRestriction.OnlyPrimary => true,
                    _ => newTraffic1 < newTraffic2,
                };
            }
        }

        private int CalcChannelTraffic(int channelID, RealtimeFilterChannelMode mode)
        {
            int traffic = 0;
            // The result sums the statistics for each flag set in mode, using 0 when the channel
            // index is beyond a list. For example, a main key value of 20 plus a main delta value
            // of 50 gives 70.
            if ((mode & RealtimeFilterChannelMode.MainVideoKeyFrames) != 0)
            {
                traffic += ArrayHelper.TryGetAt(MainKeys, channelID, out int channelTraffic) ? channelTraffic : 0;
            }

            if ((mode & RealtimeFilterChannelMode.MainVideoDeltaFrames) != 0)
            {
                traffic += ArrayHelper.TryGetAt(MainDeltas, channelID, out int channelTraffic) ? channelTraffic : 0;
            }

            if ((mode & RealtimeFilterChannelMode.SubVideoKeyFrames) != 0)
            {
                traffic += ArrayHelper.TryGetAt(SubKeys, channelID, out int channelTraffic) ? channelTraffic : 0;
            }

            if ((mode & RealtimeFilterChannelMode.SubVideoDeltaFrames) != 0)
            {
                traffic += ArrayHelper.TryGetAt(SubDeltas, channelID, out int channelTraffic) ? channelTraffic : 0;
            }

            return traffic;
        }
    }
}
