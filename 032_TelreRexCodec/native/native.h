/*
 * TelreRex.Native: the native side of TelreRex.Codec (032), a small C library over FFmpeg's
 * libavcodec, libavformat, libswscale and libswresample. Every exported function is declared in
 * src/Interop/NativeMethods*.cs; the numbers below are the managed enums' values.
 */
#ifndef TELREREX_NATIVE_H
#define TELREREX_NATIVE_H

#include <stdint.h>
#include <libavcodec/avcodec.h>
#include <libavformat/avformat.h>
#include <libavutil/frame.h>
#include <libswscale/swscale.h>
#include <libswresample/swresample.h>

#ifdef _WIN32
#define EXPORT __declspec(dllexport)
#else
#define EXPORT __attribute__((visibility("default")))
#endif

/* CodecType (src/CodecType.cs). */
enum {
    CT_NONE = 0, CT_H264 = 1, CT_H265 = 2, CT_MJPEG = 3, CT_MPEG4 = 4, CT_VP8 = 5, CT_VP9 = 6,
    CT_DEPTH = 7, CT_PCM = 8, CT_ALAW = 9, CT_MULAW = 10, CT_G726_2 = 11, CT_G726_3 = 12,
    CT_G726_4 = 13, CT_G726_5 = 14, CT_AAC = 15
};

/* DecoderError (src/SmartAudioDecoder.cs). */
enum { DE_OK = 0, DE_FIND_DECODER = 1, DE_ALLOC_CONTEXT = 2, DE_CODEC_OPEN = 3 };

/* PixelFormat (src/PixelFormat.cs) holds FFmpeg's own AVPixelFormat numbers. */

enum AVCodecID CodecIdFromType(int codecType);

/* A decoder context: the codec, the frame the last Pop filled, and the AAC resampler. */
typedef struct Decoder {
    AVCodecContext *ctx;
    AVFrame *frame;
    AVPacket *packet;
    SwrContext *swr;
    uint8_t *audio;
    int audio_size;
} Decoder;

Decoder *CreateDecoder(void);
void DeleteDecoder(Decoder *decoder);
const AVCodec *FindDecoder(int codecType);
int DecoderOpen(Decoder *decoder, const AVCodec *codec, const AVCodecParameters *parameters,
                int lowDelay);
/* Sends size bytes as one packet; 0 or a negative AVERROR. */
int DecoderSend(Decoder *decoder, const uint8_t *data, int size);

#endif
