namespace TelreRex
{
    /// <summary>
    /// The motion pre-detector of a channel fired; the text is the channel number.
    /// </summary>
    internal class PredDetectorSignal : TextMessage
    {
        public int ChannelID { get; }

        public PredDetectorSignal(string text) : base(text)
        {
            if (int.TryParse(text, out var channelID))
                ChannelID = channelID;
        }
    }

    /// <summary>
    /// The state of the server's RAID controller, as raw data.
    /// </summary>
    internal class ArecaInfoMessage : BinaryMessage
    {
        public ArecaInfoMessage(byte[] data) : base(data)
        {
        }
    }
}
