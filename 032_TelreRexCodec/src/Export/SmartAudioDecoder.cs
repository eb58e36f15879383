/*
 * Chooses a decoder by codec and forwards every call to it: PcmDecoder for PCM and a native
 * AudioDecoder for everything else. SetCodec must be called before any Decode or GetDecodedData,
 * because those calls dereference the decoder without a null check. Calling SetCodec again with
 * the same codec keeps the current decoder and its state.
 */
using System;
using System.Linq;

namespace TelreRex.Codec.Export
{
    public class SmartAudioDecoder : IAudioDecoder
    { 
        IAudioDecoder? _decoder;

        /// <summary>
        /// Reports Unknown until SetCodec has been called.
        /// </summary>
        public CodecType CodecType => _decoder?.CodecType ?? CodecType.Unknown;

        private void InitializeDecoder(CodecType codec)
        {
            // Changing codec disposes the old decoder first, so its native context is freed before
            // the new one is made.
            if(_decoder != null && _decoder.CodecType != codec) 
            {
                _decoder.Dispose();
                _decoder = null;
            }

            if(_decoder == null)
            {
                if (codec == CodecType.PCM)
                {
                    _decoder = new PcmDecoder();
                }
                else
                {
                    _decoder = new AudioDecoder(codec);
                }
            }
        }

        public void SetCodec(CodecType type)
        {
            InitializeDecoder(type);
        }

        public bool Decode(ArraySegment<byte> data)
        {
            // A default ArraySegment has a null Array, which the inner decoder cannot read.
            return _decoder!.Decode(data.Array!, data.Offset, data.Count);
        }

        public bool Decode(byte[] buffer, int offset, int count)
        {
            return _decoder!.Decode(buffer, offset, count);
        }

        public bool Decode(IntPtr ptr, int count)
        {
            return _decoder!.Decode(ptr, count);
        }

        public byte[] GetDecodedData()
        {
            return _decoder!.GetDecodedData();
        }

        public void Dispose()
        {
            _decoder?.Dispose();
        }
    }

    /// <summary>
    /// Callers call Decode and then GetDecodedData; the bool from Decode reports whether the packet
    /// was accepted and a frame read.
    /// </summary>
    public interface IAudioDecoder : IDisposable
    {
        CodecType CodecType { get; }

        bool Decode(byte[] buffer, int offset, int count);
        bool Decode(IntPtr ptr, int count);
        byte[] GetDecodedData();
    }
}
