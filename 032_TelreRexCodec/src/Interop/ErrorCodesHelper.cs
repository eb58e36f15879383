/*
 * Turns a native DecoderError into control flow. NoErrors returns normally. Each of the three
 * failure values throws a CodecException with its own fixed message.
 */
using TelreRex.Codec.Muxing;
using System;
using System.Runtime.CompilerServices;

namespace TelreRex.Codec.Interop
{
    internal static class ErrorCodesHelper
    {
        public static void ThrowIfError(this DecoderError errorCode)
        {
            switch(errorCode)
            {
                case DecoderError.NoErrors:
                    return;

                case DecoderError.FindDecoder:
                    throw new CodecException("Ошибка при создании декодера.");

                case DecoderError.AllocContext:
                    throw new CodecException("Невозможно инициализировать контекст для выбранного кодека.");

                case DecoderError.CodecOpen:
                    throw new CodecException("Отсутствует требуемый кодек.");

                // Reached when the native side returns a number outside the four declared values.
                default:
                    throw new ArgumentOutOfRangeException(nameof(errorCode));

            }
        }
    }
}
