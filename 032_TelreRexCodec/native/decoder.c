/*
 * Decoder exports: a context per stream, fed with packets (Push, PushPacket) and drained one frame
 * at a time (Pop). The current frame stays owned by the context until the next Pop.
 */
#include <string.h>
#include <libavutil/imgutils.h>
#include <libavutil/opt.h>
#include "native.h"

/* AudioCodecParameters (src/SmartAudioDecoder.cs), copied by Marshal.StructureToPtr. */
typedef struct AudioCodecParameters {
    int profile;
    int sample_rate;
    int channels;
    int codec_type;
} AudioCodecParameters;

enum AVCodecID CodecIdFromType(int codecType)
{
    switch (codecType) {
    case CT_H264: return AV_CODEC_ID_H264;
    case CT_H265: return AV_CODEC_ID_HEVC;
    case CT_MJPEG: return AV_CODEC_ID_MJPEG;
    case CT_MPEG4: return AV_CODEC_ID_MPEG4;
    case CT_VP8: return AV_CODEC_ID_VP8;
    case CT_VP9: return AV_CODEC_ID_VP9;
    case CT_PCM: return AV_CODEC_ID_PCM_S16BE;
    case CT_ALAW: return AV_CODEC_ID_PCM_ALAW;
    case CT_MULAW: return AV_CODEC_ID_PCM_MULAW;
    case CT_G726_2: case CT_G726_3: case CT_G726_4: case CT_G726_5: return AV_CODEC_ID_ADPCM_G726;
    case CT_AAC: return AV_CODEC_ID_AAC;
    default: return AV_CODEC_ID_NONE;
    }
}

EXPORT int FindDecoderType(int codecId)
{
    for (int type = CT_H264; type <= CT_AAC; type++)
        if (CodecIdFromType(type) == (enum AVCodecID)codecId)
            return type;
    return CT_NONE;
}

EXPORT const AVCodec *FindDecoder(int codecType)
{
    enum AVCodecID id = CodecIdFromType(codecType);
    return id == AV_CODEC_ID_NONE ? NULL : avcodec_find_decoder(id);
}

EXPORT const AVCodec *FindDecoderByName(const char *name)
{
    return name ? avcodec_find_decoder_by_name(name) : NULL;
}

EXPORT Decoder *CreateDecoder(void)
{
    Decoder *decoder = av_mallocz(sizeof(Decoder));
    if (!decoder)
        return NULL;
    decoder->frame = av_frame_alloc();
    decoder->packet = av_packet_alloc();
    if (!decoder->frame || !decoder->packet) {
        av_frame_free(&decoder->frame);
        av_packet_free(&decoder->packet);
        av_free(decoder);
        return NULL;
    }
    return decoder;
}

EXPORT void DeleteDecoder(Decoder *decoder)
{
    if (!decoder)
        return;
    avcodec_free_context(&decoder->ctx);
    av_frame_free(&decoder->frame);
    av_packet_free(&decoder->packet);
    swr_free(&decoder->swr);
    av_freep(&decoder->audio);
    av_free(decoder);
}

/* Raw camera streams carry no parameters; they are decoded without frame reordering, so that a
 * single key frame gives a picture at once. */
int DecoderOpen(Decoder *decoder, const AVCodec *codec, const AVCodecParameters *parameters,
                int lowDelay)
{
    if (!decoder)
        return DE_ALLOC_CONTEXT;
    if (!codec)
        return DE_FIND_DECODER;
    avcodec_free_context(&decoder->ctx);
    decoder->ctx = avcodec_alloc_context3(codec);
    if (!decoder->ctx)
        return DE_ALLOC_CONTEXT;
    if (parameters && avcodec_parameters_to_context(decoder->ctx, parameters) < 0)
        return DE_ALLOC_CONTEXT;
    if (lowDelay && codec->type == AVMEDIA_TYPE_VIDEO)
        decoder->ctx->flags |= AV_CODEC_FLAG_LOW_DELAY;
    if (avcodec_open2(decoder->ctx, codec, NULL) < 0) {
        avcodec_free_context(&decoder->ctx);
        return DE_CODEC_OPEN;
    }
    return DE_OK;
}

/* The hardware type only chose the codec (by name) on the managed side. */
EXPORT int OpenDecoderContext(Decoder *decoder, const AVCodec *codec, const AVCodecParameters *parameters,
                              int hwAccelType)
{
    (void)hwAccelType;
    return DecoderOpen(decoder, codec, parameters, parameters == NULL);
}

EXPORT int OpenVideoDecoder(Decoder *decoder, int codecType, const AVCodecParameters *parameters)
{
    return DecoderOpen(decoder, FindDecoder(codecType), parameters, parameters == NULL);
}

/* AAC without parameters gets an AudioSpecificConfig from the profile (the MPEG-4 object type),
 * the sample rate and the channel count, so that raw AAC frames decode as well as ADTS ones. */
static int SetAacConfig(AVCodecContext *ctx, const AudioCodecParameters *info)
{
    static const int rates[] = { 96000, 88200, 64000, 48000, 44100, 32000, 24000, 22050, 16000,
                                 12000, 11025, 8000, 7350 };
    int index = 0;
    while (index < 12 && rates[index] != info->sample_rate)
        index++;
    ctx->extradata = av_mallocz(2 + AV_INPUT_BUFFER_PADDING_SIZE);
    if (!ctx->extradata)
        return -1;
    int config = ((info->profile & 0x1F) << 11) | (index << 7) | ((ctx->ch_layout.nb_channels & 0xF) << 3);
    ctx->extradata[0] = (uint8_t)(config >> 8);
    ctx->extradata[1] = (uint8_t)config;
    ctx->extradata_size = 2;
    return 0;
}

EXPORT int OpenAudioDecoder(Decoder *decoder, const AudioCodecParameters *info,
                            const AVCodecParameters *parameters)
{
    if (!decoder || !info)
        return DE_ALLOC_CONTEXT;
    const AVCodec *codec = FindDecoder(info->codec_type);
    if (!codec)
        return DE_FIND_DECODER;
    avcodec_free_context(&decoder->ctx);
    AVCodecContext *ctx = decoder->ctx = avcodec_alloc_context3(codec);
    if (!ctx)
        return DE_ALLOC_CONTEXT;
    if (parameters && avcodec_parameters_to_context(ctx, parameters) < 0)
        return DE_ALLOC_CONTEXT;
    if (!parameters) {
        ctx->sample_rate = info->sample_rate > 0 ? info->sample_rate : 8000;
        av_channel_layout_uninit(&ctx->ch_layout);
        av_channel_layout_default(&ctx->ch_layout, info->channels > 0 ? info->channels : 1);
        if (info->codec_type >= CT_G726_2 && info->codec_type <= CT_G726_5)
            ctx->bits_per_coded_sample = info->codec_type - CT_G726_2 + 2;
        if (info->codec_type == CT_AAC && SetAacConfig(ctx, info) < 0)
            return DE_ALLOC_CONTEXT;
    }
    if (avcodec_open2(ctx, codec, NULL) < 0) {
        avcodec_free_context(&decoder->ctx);
        return DE_CODEC_OPEN;
    }
    return DE_OK;
}

int DecoderSend(Decoder *decoder, const uint8_t *data, int size)
{
    if (!decoder || !decoder->ctx)
        return AVERROR(EINVAL);
    if (!data || size <= 0)
        return avcodec_send_packet(decoder->ctx, NULL);
    AVPacket *packet = decoder->packet;
    int result = av_new_packet(packet, size);
    if (result < 0)
        return result;
    memcpy(packet->data, data, size);
    result = avcodec_send_packet(decoder->ctx, packet);
    av_packet_unref(packet);
    return result;
}

EXPORT int Push(Decoder *decoder, const uint8_t *data, int size)
{
    return DecoderSend(decoder, data, size);
}

/* Parameter sets (SPS, PPS, VPS) go in-band, ahead of the frames that need them. */
EXPORT int PushExtraData(Decoder *decoder, const uint8_t *data, int size)
{
    int result = DecoderSend(decoder, data, size);
    return result == AVERROR(EAGAIN) ? 0 : result;
}

EXPORT int PushPacket(Decoder *decoder, const AVPacket *packet)
{
    if (!decoder || !decoder->ctx)
        return AVERROR(EINVAL);
    return avcodec_send_packet(decoder->ctx, packet);
}

EXPORT int Pop(Decoder *decoder)
{
    if (!decoder || !decoder->ctx)
        return AVERROR(EINVAL);
    return avcodec_receive_frame(decoder->ctx, decoder->frame);
}

EXPORT int DecodeBytes(Decoder *decoder, const uint8_t *data, int size)
{
    int result = DecoderSend(decoder, data, size);
    return result < 0 ? result : Pop(decoder);
}

EXPORT int DecodePacket(Decoder *decoder, const AVPacket *packet)
{
    int result = PushPacket(decoder, packet);
    return result < 0 ? result : Pop(decoder);
}

/* After a seek, frames of the old position are dropped and the decoder accepts input again. */
EXPORT void FlushDecoder(Decoder *decoder)
{
    if (decoder && decoder->ctx)
        avcodec_flush_buffers(decoder->ctx);
}

EXPORT AVFrame *GetCurrentFrame(Decoder *decoder)
{
    return decoder ? decoder->frame : NULL;
}

/* Converts the current (planar float) AAC frame to 16-bit mono at the same rate; returns the byte
 * count, the buffer stays owned by the context. */
EXPORT int AACConvert(Decoder *decoder, uint8_t **buffer, int *size)
{
    if (!decoder || !decoder->ctx || !buffer || !size)
        return AVERROR(EINVAL);
    AVFrame *frame = decoder->frame;
    if (frame->nb_samples <= 0)
        return 0;
    if (!decoder->swr) {
        AVChannelLayout mono = AV_CHANNEL_LAYOUT_MONO;
        if (swr_alloc_set_opts2(&decoder->swr, &mono, AV_SAMPLE_FMT_S16, frame->sample_rate,
                                &frame->ch_layout, frame->format, frame->sample_rate, 0, NULL) < 0
            || swr_init(decoder->swr) < 0) {
            swr_free(&decoder->swr);
            return AVERROR(EINVAL);
        }
    }
    int needed = (frame->nb_samples + 32) * 2;
    if (needed > decoder->audio_size) {
        av_freep(&decoder->audio);
        decoder->audio = av_malloc(needed);
        decoder->audio_size = decoder->audio ? needed : 0;
        if (!decoder->audio)
            return AVERROR(ENOMEM);
    }
    uint8_t *out = decoder->audio;
    int samples = swr_convert(decoder->swr, &out, decoder->audio_size / 2,
                              (const uint8_t **)frame->extended_data, frame->nb_samples);
    if (samples < 0)
        return samples;
    *buffer = decoder->audio;
    *size = samples * 2;
    return *size;
}

/* VideoDecoder_*: the same context, drained into a frame the caller owns (AVFrame_Create). */
EXPORT Decoder *VideoDecoder_Create(void)
{
    return CreateDecoder();
}

EXPORT void VideoDecoder_Delete(Decoder *decoder)
{
    DeleteDecoder(decoder);
}

EXPORT int VideoDecoder_Open(Decoder *decoder, int codecType, const AVCodecParameters *parameters)
{
    return OpenVideoDecoder(decoder, codecType, parameters);
}

EXPORT int VideoDecoder_Push(Decoder *decoder, const uint8_t *data, int size)
{
    return DecoderSend(decoder, data, size);
}

EXPORT int VideoDecoder_PushPacket(Decoder *decoder, const AVPacket *packet)
{
    return PushPacket(decoder, packet);
}

EXPORT int VideoDecoder_Pop(Decoder *decoder, AVFrame *frame)
{
    if (!decoder || !decoder->ctx || !frame)
        return AVERROR(EINVAL);
    return avcodec_receive_frame(decoder->ctx, frame);
}

EXPORT AVFrame *AVFrame_Create(void)
{
    return av_frame_alloc();
}

EXPORT void AVFrame_Delete(AVFrame *frame)
{
    av_frame_free(&frame);
}

/* Copies a packed picture (rows without padding) into the frame's own buffer. */
EXPORT int AVFrame_Fill(AVFrame *frame, const uint8_t *data, int size, int width, int height, int format)
{
    if (!frame || !data || width <= 0 || height <= 0)
        return 0;
    int needed = av_image_get_buffer_size(format, width, height, 1);
    if (needed < 0 || size < needed)
        return 0;
    av_frame_unref(frame);
    frame->width = width;
    frame->height = height;
    frame->format = format;
    if (av_frame_get_buffer(frame, 0) < 0)
        return 0;
    uint8_t *src[4];
    int lines[4];
    av_image_fill_arrays(src, lines, data, format, width, height, 1);
    av_image_copy(frame->data, frame->linesize, (const uint8_t **)src, lines, format, width, height);
    frame->key_frame = 1;
    return 1;
}
