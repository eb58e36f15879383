namespace TelreRex
{
    /// <summary>
    /// Аудиоблок
    /// </summary>
    public class TelreRexAudio : MediaPacket
    {
        /// <summary>
        /// Идентификатор кодека аудио потока (резерв).
        /// </summary>
        public AudioCodecType AudioCodecType { get; internal set; }

        /// <summary> Частота записанного аудио </summary>
        public int SampleRate { get; internal set; }

        /// <summary>
        /// Created only inside the library.
        /// </summary>
        internal TelreRexAudio()
        {
        }
    }
}
