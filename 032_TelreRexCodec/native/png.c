/*
 * PNG encoder exports: a picture in (an AVFrame, or packed bytes in the format given at open), one
 * PNG packet out. Formats the PNG encoder does not take are converted to RGB24 first.
 */
#include <libavutil/imgutils.h>
#include "native.h"

typedef struct PngEncoder {
    AVCodecContext *ctx;
    AVPacket *packet;
    AVFrame *converted;
    AVFrame *input;
    struct SwsContext *sws;
    int format;
} PngEncoder;

EXPORT PngEncoder *CreatePngEncoder(void)
{
    PngEncoder *encoder = av_mallocz(sizeof(PngEncoder));
    if (encoder && (!(encoder->packet = av_packet_alloc()) || !(encoder->input = av_frame_alloc()))) {
        av_packet_free(&encoder->packet);
        av_freep(&encoder);
    }
    return encoder;
}

EXPORT void DeletePngEncoder(PngEncoder *encoder)
{
    if (!encoder)
        return;
    avcodec_free_context(&encoder->ctx);
    av_packet_free(&encoder->packet);
    av_frame_free(&encoder->converted);
    av_frame_free(&encoder->input);
    sws_freeContext(encoder->sws);
    av_free(encoder);
}

static int Supports(const AVCodec *codec, int format)
{
    for (const enum AVPixelFormat *f = codec->pix_fmts; f && *f != AV_PIX_FMT_NONE; f++)
        if (*f == format)
            return 1;
    return 0;
}

EXPORT int OpenPngEncoder(PngEncoder *encoder, int width, int height, int format)
{
    if (!encoder)
        return DE_ALLOC_CONTEXT;
    const AVCodec *codec = avcodec_find_encoder(AV_CODEC_ID_PNG);
    if (!codec)
        return DE_FIND_DECODER;
    avcodec_free_context(&encoder->ctx);
    av_frame_free(&encoder->converted);
    sws_freeContext(encoder->sws);
    encoder->sws = NULL;
    encoder->ctx = avcodec_alloc_context3(codec);
    if (!encoder->ctx)
        return DE_ALLOC_CONTEXT;
    encoder->format = format;
    encoder->ctx->width = width;
    encoder->ctx->height = height;
    encoder->ctx->time_base = (AVRational){ 1, 25 };
    encoder->ctx->pix_fmt = Supports(codec, format) ? format : AV_PIX_FMT_RGB24;
    if (encoder->ctx->pix_fmt != format) {
        encoder->sws = sws_getContext(width, height, format, width, height, AV_PIX_FMT_RGB24,
                                      SWS_BILINEAR, NULL, NULL, NULL);
        encoder->converted = av_frame_alloc();
        if (!encoder->sws || !encoder->converted)
            return DE_ALLOC_CONTEXT;
        encoder->converted->width = width;
        encoder->converted->height = height;
        encoder->converted->format = AV_PIX_FMT_RGB24;
        if (av_frame_get_buffer(encoder->converted, 0) < 0)
            return DE_ALLOC_CONTEXT;
    }
    if (avcodec_open2(encoder->ctx, codec, NULL) < 0) {
        avcodec_free_context(&encoder->ctx);
        return DE_CODEC_OPEN;
    }
    return DE_OK;
}

static int EncodeFrame(PngEncoder *encoder, const AVFrame *frame)
{
    if (encoder->sws) {
        sws_scale(encoder->sws, (const uint8_t *const *)frame->data, frame->linesize, 0,
                  encoder->ctx->height, encoder->converted->data, encoder->converted->linesize);
        frame = encoder->converted;
    }
    av_packet_unref(encoder->packet);
    int result = avcodec_send_frame(encoder->ctx, frame);
    return result < 0 ? result : avcodec_receive_packet(encoder->ctx, encoder->packet);
}

/* Returns 0 once the PNG packet is ready for PopPngEncoder. */
EXPORT int PushPngEncoderFrame(PngEncoder *encoder, const AVFrame *frame)
{
    if (!encoder || !encoder->ctx || !frame || !frame->data[0])
        return AVERROR(EINVAL);
    return EncodeFrame(encoder, frame);
}

EXPORT int PushPngEncoder(PngEncoder *encoder, const uint8_t *data, int size)
{
    if (!encoder || !encoder->ctx || !data)
        return AVERROR(EINVAL);
    AVCodecContext *ctx = encoder->ctx;
    if (size < av_image_get_buffer_size(encoder->format, ctx->width, ctx->height, 1))
        return AVERROR(EINVAL);
    AVFrame *frame = encoder->input;
    frame->width = ctx->width;
    frame->height = ctx->height;
    frame->format = encoder->format;
    av_image_fill_arrays(frame->data, frame->linesize, data, encoder->format, ctx->width, ctx->height, 1);
    int result = EncodeFrame(encoder, frame);
    av_frame_unref(frame);
    return result;
}

EXPORT int PopPngEncoder(PngEncoder *encoder, AVPacket **packet)
{
    if (!encoder || !packet || !encoder->packet->size)
        return AVERROR(EAGAIN);
    *packet = encoder->packet;
    return 0;
}
