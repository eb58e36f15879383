/*
 * Handles a value reply whose key addresses a camera channel. The key is split into a prefix, a
 * bracketed channel number and the remainder, and only keys with the video input prefix reach the
 * per-channel handler.
 */
using TelreRex.Utils;
using System.Collections.Generic;

namespace TelreRex.Messaging
{
    internal static class ValueReplyProcessor
    {
        public static void Process(ValueReply valueReply, IReadOnlyList<TelreRexChannel> channels)
        {
            string text = valueReply.Key;
            StringTokenizer st = new StringTokenizer(in text);
            string prefix = st.TryGetToken('[');
            if (prefix == "video.input.")
            {
                // A reply is dropped when the number does not parse or lies outside the channel
                // list.
                if (int.TryParse(st.TryGetToken(']'), out int camId) &&
                    ArrayHelper.TryGetAt(channels, camId, out TelreRexChannel? cam))
                    ProcessCamSetting(st.GetReminder(), valueReply.Value, cam);
            }
        }

        private static void ProcessCamSetting(string settingsName, string value, TelreRexChannel cam)
        {
            if (settingsName == ".enabled")
            {

            }
        }
    }
}
