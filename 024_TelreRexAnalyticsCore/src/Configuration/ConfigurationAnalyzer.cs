/*
 * Compares old and new channel configurations keyed by channel id to decide which channels to
 * remove and which to add, and checks whether RcShift anchor rectangles moved so an existing
 * anchor vector can be reused. DetectChanges relies on Channel.Equals for ids present in both
 * maps, and a changed channel lands in both output lists.
 */
using System.Diagnostics.CodeAnalysis;

namespace TelreRex.Analytics.Core.Configuration
{
    public static class ConfigurationAnalyzer
    {
        /// <summary>
        /// Example: old ids {1,2} and new ids {2,3} with channel 2 changed give channelsToAdd [2,3]
        /// and channelsToRemove [2,1].
        /// </summary>
        public static void DetectChanges(
            IReadOnlyDictionary<int, Channel> oldChannels,
            IReadOnlyDictionary<int, Channel> newChannels,
            out IReadOnlyList<int> channelsToAdd,
            out IReadOnlyList<int> channelsToRemove)
        {
            var banList = new List<int>();
            var allowList = new List<int>();

            // Проверяем каналы, которые есть в новом файле
            foreach (var newChannel in newChannels)
            {
                if (oldChannels.ContainsKey(newChannel.Key))
                {
                    // Если конфигурация отличается, добавляем в список каналов на перезапуск
                    if (!oldChannels[newChannel.Key].Equals(newChannel.Value))
                    {
                        banList.Add(newChannel.Key);
                        allowList.Add(newChannel.Key);
                    }
                }
                else
                {
                    allowList.Add(newChannel.Key);
                }
            }

            // Проверяем каналы, которые есть в старом файле, но исчезли в новом файле
            foreach (var oldChannel in oldChannels)
            {
                // Ids only in the old map go to the removal list alone.
                if (!newChannels.ContainsKey(oldChannel.Key))
                    banList.Add(oldChannel.Key);
            }

            channelsToAdd = allowList;
            channelsToRemove = banList;
        }


        /// <summary>
        /// Returns true with the old anchor vector only when both configurations have an RcShift
        /// detector and every new anchor has an old anchor with the same ID and the same X, Y,
        /// Width and Height. Anchors dropped from the new list are not checked, so removing an
        /// anchor alone still returns true. Every other case yields false and null.
        /// </summary>
        public static bool DetectAnchorVectorsChanges(Channel oldChannel, Channel newChannel, [NotNullWhen(true)] out AnchorVector? anchorVector)
        {
            // Only the first RcShiftDetectorSettings in each detector list is compared.
            var oldRcShiftSettings = oldChannel.Analytics.Detectors.OfType<RcShiftDetectorSettings>().FirstOrDefault();
            var newRcShiftSettings = newChannel.Analytics.Detectors.OfType<RcShiftDetectorSettings>().FirstOrDefault();

            if (newRcShiftSettings != null)
            {
                var anchorsChanged = false;
                //Если старой конфигурации нет, значит, полюсов не было, соответственно изменилось.
                if (oldRcShiftSettings != null)
                {
                    //Проверяем изменилось ли положение полюсов
                    foreach (var newRectangle in newRcShiftSettings.Anchors)
                    {
                        var oldRectangle = oldRcShiftSettings.Anchors.FirstOrDefault(x => x.ID == newRectangle.ID);
                        // Values count as equal only when they differ by less than float.Epsilon,
                        // the smallest positive float, so any real move is a change.
                        if (oldRectangle != null
                            && Math.Abs(oldRectangle.X - newRectangle.X) < float.Epsilon
                            && Math.Abs(oldRectangle.Y - newRectangle.Y) < float.Epsilon
                            && Math.Abs(oldRectangle.Width - newRectangle.Width) < float.Epsilon
                            && Math.Abs(oldRectangle.Height - newRectangle.Height) < float.Epsilon)
                            continue;

                        anchorsChanged = true;
                        // A missing ID or the first moved rectangle ends the scan.
                        break;
                    }

                    if (!anchorsChanged)
                    {
                        anchorVector = oldRcShiftSettings.AnchorsVector;
                        return true;
                    }
                }
            }

            anchorVector = null;
            return false;
        }
    }
}
