/*
 * Export exports: a clip written to a file. MKV copies the camera's video packets and adds 16-bit
 * PCM audio and text subtitles; AVI decodes the video, burns in the watermarks, turns the picture
 * by the rotation and encodes it as MJPEG at the given quality. Timestamps are TimeSpan ticks
 * (100 ns) from the start of the clip. Errors are ExportError values.
 */
#include <errno.h>
#include <string.h>
#include <libavutil/display.h>
#include <libavutil/imgutils.h>
#include "native.h"

/* ExportParameters and WatermarkInfo (src/Export/ExportParameters.cs). */
typedef struct ExportParameters {
    int input_codec;
    int export_type;
    const char *file_name;
    float quality;
    int do_export_audio;
    int audio_sample_rate;
    double frame_rate;
    int need_watermark;
    int video_width;
    int video_height;
    int rotation;
} ExportParameters;

typedef struct WatermarkInfo {
    int size;
    int linesize;
} WatermarkInfo;

enum { ET_MKV = 3, ET_AVI = 4 };
enum { EE_OK = 0, EE_TYPE_NOT_SET = 1, EE_OPEN = 2, EE_MUST_OPEN = 3, EE_HEADERS = 4, EE_WRITE = 5,
       EE_NO_SPACE = 6, EE_PERMISSION = 7, EE_FINALIZE = 8, EE_BAD_FILE_NAME = 9 };

typedef void (*PacketReceivedCallback)(AVPacket *packet);

typedef struct Export {
    AVFormatContext *oc;
    AVStream *video, *audio, *subtitle;
    AVPacket *packet;
    PacketReceivedCallback callback;
    int headerWritten;
    int64_t lastVideo, lastSubtitle, audioEnd;
    int rotation;
    /* AVI only: the decoder, the MJPEG encoder and the frames between them. */
    Decoder *decoder;
    AVCodecContext *encoder;
    AVFrame *scaled, *rotated;
    struct SwsContext *sws;
    uint8_t *watermark;
    int watermarkWidth, watermarkHeight;
} Export;

static const AVRational Ticks = { 1, 10000000 };

static int MapError(int error, int fallback)
{
    if (error == AVERROR(ENOSPC))
        return EE_NO_SPACE;
    if (error == AVERROR(EACCES) || error == AVERROR(EPERM) || error == AVERROR(EROFS))
        return EE_PERMISSION;
    return fallback;
}

EXPORT Export *Export_CreateContext(void)
{
    Export *context = av_mallocz(sizeof(Export));
    if (context && !(context->packet = av_packet_alloc()))
        av_freep(&context);
    return context;
}

static void CloseExport(Export *context)
{
    if (context->oc) {
        if (!(context->oc->oformat->flags & AVFMT_NOFILE))
            avio_closep(&context->oc->pb);
        avformat_free_context(context->oc);
        context->oc = NULL;
    }
    DeleteDecoder(context->decoder);
    context->decoder = NULL;
    avcodec_free_context(&context->encoder);
    av_frame_free(&context->scaled);
    av_frame_free(&context->rotated);
    sws_freeContext(context->sws);
    context->sws = NULL;
    av_freep(&context->watermark);
}

EXPORT void Export_DeleteContext(Export *context)
{
    if (!context)
        return;
    CloseExport(context);
    av_packet_free(&context->packet);
    av_free(context);
}

EXPORT int Export_SetPacketRecievedCallback(Export *context, PacketReceivedCallback callback)
{
    if (!context)
        return -1;
    context->callback = callback;
    return 0;
}

static AVFrame *NewPicture(int width, int height)
{
    AVFrame *frame = av_frame_alloc();
    if (!frame)
        return NULL;
    frame->width = width;
    frame->height = height;
    frame->format = AV_PIX_FMT_YUVJ420P;
    if (av_frame_get_buffer(frame, 0) < 0)
        av_frame_free(&frame);
    return frame;
}

/* The AVI video: MJPEG at a fixed quantiser, 2 (best) for quality 1 to 31 for quality 0. */
static int OpenTranscoding(Export *context, const ExportParameters *p, const uint8_t *watermark,
                           const WatermarkInfo *info)
{
    const AVCodec *codec = avcodec_find_encoder(AV_CODEC_ID_MJPEG);
    int turned = context->rotation == 90 || context->rotation == 270;
    context->decoder = CreateDecoder();
    context->encoder = codec ? avcodec_alloc_context3(codec) : NULL;
    context->scaled = NewPicture(p->video_width, p->video_height);
    context->rotated = context->rotation
        ? NewPicture(turned ? p->video_height : p->video_width, turned ? p->video_width : p->video_height)
        : NULL;
    if (!context->decoder || !context->encoder || !context->scaled || (context->rotation && !context->rotated))
        return EE_OPEN;
    if (DecoderOpen(context->decoder, FindDecoder(p->input_codec), NULL, 1) != DE_OK)
        return EE_OPEN;

    AVCodecContext *encoder = context->encoder;
    double fps = p->frame_rate > 0 ? p->frame_rate : 25.0;
    float quality = p->quality < 0 ? 0 : p->quality > 1 ? 1 : p->quality;
    encoder->width = turned ? p->video_height : p->video_width;
    encoder->height = turned ? p->video_width : p->video_height;
    encoder->pix_fmt = AV_PIX_FMT_YUVJ420P;
    encoder->color_range = AVCOL_RANGE_JPEG;
    encoder->time_base = av_inv_q(av_d2q(fps, 100000));
    encoder->flags |= AV_CODEC_FLAG_QSCALE;
    encoder->global_quality = (int)(FF_QP2LAMBDA * (2 + (1 - quality) * 29));
    if (context->oc->oformat->flags & AVFMT_GLOBALHEADER)
        encoder->flags |= AV_CODEC_FLAG_GLOBAL_HEADER;
    if (avcodec_open2(encoder, codec, NULL) < 0
        || avcodec_parameters_from_context(context->video->codecpar, encoder) < 0)
        return EE_OPEN;
    context->video->time_base = encoder->time_base;

    if (p->need_watermark && watermark && info && info->linesize > 0 && info->size >= info->linesize) {
        context->watermark = av_memdup(watermark, info->size);
        context->watermarkWidth = info->linesize;
        context->watermarkHeight = info->size / info->linesize;
    }
    return EE_OK;
}

EXPORT int Export_OpenWithParameters(Export *context, const ExportParameters *p, const uint8_t *watermark,
                                     const WatermarkInfo *info)
{
    if (!context || !p)
        return EE_OPEN;
    if (p->export_type != ET_MKV && p->export_type != ET_AVI)
        return EE_TYPE_NOT_SET;
    if (!p->file_name || !*p->file_name)
        return EE_BAD_FILE_NAME;
    enum AVCodecID codecId = CodecIdFromType(p->input_codec);
    if (codecId == AV_CODEC_ID_NONE || p->video_width <= 0 || p->video_height <= 0)
        return EE_OPEN;
    CloseExport(context);
    context->headerWritten = 0;
    context->lastVideo = context->lastSubtitle = AV_NOPTS_VALUE;
    context->audioEnd = 0;
    context->rotation = (p->rotation % 360 + 360) % 360 / 90 * 90;

    int isAvi = p->export_type == ET_AVI;
    if (avformat_alloc_output_context2(&context->oc, NULL, isAvi ? "avi" : "matroska", p->file_name) < 0)
        return EE_OPEN;
    AVFormatContext *oc = context->oc;
    if (!(context->video = avformat_new_stream(oc, NULL)))
        return EE_OPEN;
    if (isAvi) {
        int result = OpenTranscoding(context, p, watermark, info);
        if (result != EE_OK)
            return result;
    } else {
        AVCodecParameters *par = context->video->codecpar;
        par->codec_type = AVMEDIA_TYPE_VIDEO;
        par->codec_id = codecId;
        par->width = p->video_width;
        par->height = p->video_height;
        context->video->time_base = (AVRational){ 1, 1000 };
        if (context->rotation) {
            int32_t *matrix = (int32_t *)av_stream_new_side_data(context->video, AV_PKT_DATA_DISPLAYMATRIX,
                                                                  9 * sizeof(int32_t));
            if (matrix)
                av_display_rotation_set(matrix, -context->rotation);
        }
        if ((context->subtitle = avformat_new_stream(oc, NULL))) {
            context->subtitle->codecpar->codec_type = AVMEDIA_TYPE_SUBTITLE;
            context->subtitle->codecpar->codec_id = AV_CODEC_ID_SUBRIP;
            context->subtitle->time_base = (AVRational){ 1, 1000 };
        }
    }
    if (p->do_export_audio && p->audio_sample_rate > 0 && (context->audio = avformat_new_stream(oc, NULL))) {
        AVCodecParameters *par = context->audio->codecpar;
        par->codec_type = AVMEDIA_TYPE_AUDIO;
        par->codec_id = AV_CODEC_ID_PCM_S16LE;
        par->sample_rate = p->audio_sample_rate;
        av_channel_layout_default(&par->ch_layout, 1);
        par->bits_per_coded_sample = 16;
        par->block_align = 2;
        par->bit_rate = p->audio_sample_rate * 16;
        context->audio->time_base = (AVRational){ 1, p->audio_sample_rate };
    }

    if (!(oc->oformat->flags & AVFMT_NOFILE)) {
        int result = avio_open(&oc->pb, p->file_name, AVIO_FLAG_WRITE);
        if (result == AVERROR(ENOENT) || result == AVERROR(ENAMETOOLONG) || result == AVERROR(EISDIR)
            || result == AVERROR(EINVAL))
            return EE_BAD_FILE_NAME;
        if (result < 0)
            return MapError(result, EE_OPEN);
    }
    return EE_OK;
}

/* H.264 and H.265 parameter sets of the first key frame become the stream's extradata (Annex B,
 * which the Matroska muxer turns into avcC or hvcC). */
static void SetParameterSets(AVCodecParameters *par, const uint8_t *data, int size)
{
    if (par->extradata_size || (par->codec_id != AV_CODEC_ID_H264 && par->codec_id != AV_CODEC_ID_HEVC))
        return;
    uint8_t *sets = av_mallocz(size + AV_INPUT_BUFFER_PADDING_SIZE);
    int length = 0;
    for (int i = 0; sets && i + 3 < size;) {
        if (data[i] || data[i + 1] || data[i + 2] != 1) {
            i++;
            continue;
        }
        int start = i + 3, end = start;
        while (end + 2 < size && (data[end] || data[end + 1] || data[end + 2] > 1))
            end++;
        if (end + 2 >= size)
            end = size;
        while (end > start && !data[end - 1])
            end--;
        int type = par->codec_id == AV_CODEC_ID_H264 ? data[start] & 0x1F : (data[start] >> 1) & 0x3F;
        int isSet = par->codec_id == AV_CODEC_ID_H264 ? type == 7 || type == 8 : type >= 32 && type <= 34;
        if (isSet) {
            memcpy(sets + length, "\0\0\0\1", 4);
            memcpy(sets + length + 4, data + start, end - start);
            length += 4 + end - start;
        }
        i = end;
    }
    if (length) {
        par->extradata = sets;
        par->extradata_size = length;
    } else {
        av_free(sets);
    }
}

static int WriteHeader(Export *context)
{
    if (context->headerWritten)
        return EE_OK;
    int result = avformat_write_header(context->oc, NULL);
    if (result < 0)
        return MapError(result, EE_HEADERS);
    context->headerWritten = 1;
    return EE_OK;
}

static int WritePacket(Export *context, AVPacket *packet)
{
    if (context->callback)
        context->callback(packet);
    int result = av_interleaved_write_frame(context->oc, packet);
    return result < 0 ? MapError(result, EE_WRITE) : EE_OK;
}

static void RotatePlane(const uint8_t *src, int srcStride, int width, int height, uint8_t *dst,
                        int dstStride, int degrees)
{
    for (int y = 0; y < height; y++)
        for (int x = 0; x < width; x++) {
            uint8_t value = src[y * srcStride + x];
            if (degrees == 90)
                dst[x * dstStride + height - 1 - y] = value;
            else if (degrees == 180)
                dst[(height - 1 - y) * dstStride + width - 1 - x] = value;
            else
                dst[(width - 1 - x) * dstStride + y] = value;
        }
}

/* The watermark tile is repeated over the picture and blended half way. */
static void DrawWatermark(Export *context, AVFrame *frame)
{
    if (context->watermark)
        for (int y = 0; y < frame->height; y++) {
            uint8_t *row = frame->data[0] + y * frame->linesize[0];
            const uint8_t *tile = context->watermark + (y % context->watermarkHeight) * context->watermarkWidth;
            for (int x = 0; x < frame->width; x++) {
                uint8_t b = tile[x % context->watermarkWidth];
                if (b)
                    row[x] = (uint8_t)((row[x] + b) / 2);
            }
        }
}

/* The timestamp goes opaque into the top left corner. */
static void DrawTimestamp(AVFrame *frame, const uint8_t *stamp, const WatermarkInfo *info)
{
    if (stamp && info && info->linesize > 0) {
        int width = FFMIN(info->linesize, frame->width);
        int height = FFMIN(info->size / info->linesize, frame->height);
        for (int y = 0; y < height; y++)
            memcpy(frame->data[0] + y * frame->linesize[0], stamp + y * info->linesize, width);
        for (int plane = 1; plane < 3; plane++)
            for (int y = 0; y < (height + 1) / 2; y++)
                memset(frame->data[plane] + y * frame->linesize[plane], 128, (width + 1) / 2);
    }
}

static int EncodeAndWrite(Export *context, AVFrame *frame)
{
    int result = avcodec_send_frame(context->encoder, frame);
    while (result >= 0) {
        result = avcodec_receive_packet(context->encoder, context->packet);
        if (result == AVERROR(EAGAIN) || result == AVERROR_EOF)
            return EE_OK;
        if (result < 0)
            break;
        av_packet_rescale_ts(context->packet, context->encoder->time_base, context->video->time_base);
        context->packet->stream_index = context->video->index;
        int error = WritePacket(context, context->packet);
        if (error != EE_OK)
            return error;
    }
    return EE_WRITE;
}

static int Transcode(Export *context, const uint8_t *data, int size, int64_t timestamp,
                     const uint8_t *stamp, const WatermarkInfo *info)
{
    int result = DecoderSend(context->decoder, data, size);
    if (result < 0)
        return EE_OK; /* a broken packet is skipped, the clip goes on */
    AVFrame *frame = context->decoder->frame;
    while (avcodec_receive_frame(context->decoder->ctx, frame) == 0) {
        AVFrame *scaled = context->scaled;
        context->sws = sws_getCachedContext(context->sws, frame->width, frame->height, frame->format,
                                            scaled->width, scaled->height, scaled->format,
                                            SWS_BILINEAR, NULL, NULL, NULL);
        if (!context->sws || av_frame_make_writable(scaled) < 0)
            return EE_WRITE;
        sws_scale(context->sws, (const uint8_t *const *)frame->data, frame->linesize, 0, frame->height,
                  scaled->data, scaled->linesize);
        DrawWatermark(context, scaled);
        AVFrame *output = scaled;
        if (context->rotated) {
            output = context->rotated;
            if (av_frame_make_writable(output) < 0)
                return EE_WRITE;
            for (int plane = 0; plane < 3; plane++)
                RotatePlane(scaled->data[plane], scaled->linesize[plane],
                            plane ? (scaled->width + 1) / 2 : scaled->width,
                            plane ? (scaled->height + 1) / 2 : scaled->height,
                            output->data[plane], output->linesize[plane], context->rotation);
        }
        DrawTimestamp(output, stamp, info);
        int64_t pts = av_rescale_q(timestamp, Ticks, context->encoder->time_base);
        if (context->lastVideo != AV_NOPTS_VALUE && pts <= context->lastVideo)
            pts = context->lastVideo + 1;
        output->pts = context->lastVideo = pts;
        int error = EncodeAndWrite(context, output);
        if (error != EE_OK)
            return error;
    }
    return EE_OK;
}

EXPORT int Export_PushVideoWithTimestamp(Export *context, const uint8_t *data, int size, int64_t timestamp,
                                         int isKeyFrame, const uint8_t *stamp, const WatermarkInfo *info)
{
    if (!context || !context->oc)
        return EE_MUST_OPEN;
    if (!context->headerWritten) {
        if (!context->encoder)
            SetParameterSets(context->video->codecpar, data, size);
        int result = WriteHeader(context);
        if (result != EE_OK)
            return result;
    }
    if (context->encoder)
        return Transcode(context, data, size, timestamp, stamp, info);

    AVPacket *packet = context->packet;
    if (av_new_packet(packet, size) < 0)
        return EE_WRITE;
    memcpy(packet->data, data, size);
    int64_t time = av_rescale_q(timestamp, Ticks, context->video->time_base);
    if (context->lastVideo != AV_NOPTS_VALUE && time <= context->lastVideo)
        time = context->lastVideo + 1;
    packet->pts = packet->dts = context->lastVideo = time;
    packet->flags = isKeyFrame ? AV_PKT_FLAG_KEY : 0;
    packet->stream_index = context->video->index;
    return WritePacket(context, packet);
}

EXPORT int Export_PushVideo(Export *context, const uint8_t *data, int size, int64_t timestamp, int isKeyFrame)
{
    return Export_PushVideoWithTimestamp(context, data, size, timestamp, isKeyFrame, NULL, NULL);
}

/* 16-bit mono samples; a chunk that would overlap the previous one is moved after it. */
EXPORT int Export_PushAudio(Export *context, const uint8_t *data, int size, int64_t timestamp)
{
    if (!context || !context->oc)
        return EE_MUST_OPEN;
    if (!context->audio || size < 2)
        return EE_OK;
    int result = WriteHeader(context);
    if (result != EE_OK)
        return result;
    int sampleRate = context->audio->codecpar->sample_rate;
    AVPacket *packet = context->packet;
    if (av_new_packet(packet, size & ~1) < 0)
        return EE_WRITE;
    memcpy(packet->data, data, size & ~1);
    int64_t pts = av_rescale_q(timestamp, Ticks, (AVRational){ 1, sampleRate });
    if (pts < context->audioEnd)
        pts = context->audioEnd;
    packet->duration = size / 2;
    context->audioEnd = pts + packet->duration;
    packet->pts = packet->dts = pts;
    packet->flags = AV_PKT_FLAG_KEY;
    packet->stream_index = context->audio->index;
    av_packet_rescale_ts(packet, (AVRational){ 1, sampleRate }, context->audio->time_base);
    return WritePacket(context, packet);
}

/* UTF-8 text shown from timestamp for duration; AVI carries no subtitles. */
EXPORT int Export_PushSubtitle(Export *context, const char *text, int size, int64_t timestamp, int64_t duration)
{
    (void)size;
    if (!context || !context->oc)
        return EE_MUST_OPEN;
    if (!context->subtitle || !text)
        return EE_OK;
    int result = WriteHeader(context);
    if (result != EE_OK)
        return result;
    int length = (int)strlen(text);
    AVPacket *packet = context->packet;
    if (av_new_packet(packet, length) < 0)
        return EE_WRITE;
    memcpy(packet->data, text, length);
    int64_t start = av_rescale_q(timestamp, Ticks, context->subtitle->time_base);
    if (context->lastSubtitle != AV_NOPTS_VALUE && start <= context->lastSubtitle)
        start = context->lastSubtitle + 1;
    packet->pts = packet->dts = context->lastSubtitle = start;
    packet->duration = av_rescale_q(duration, Ticks, context->subtitle->time_base);
    packet->flags = AV_PKT_FLAG_KEY;
    packet->stream_index = context->subtitle->index;
    return WritePacket(context, packet);
}

EXPORT int Export_Finalize(Export *context)
{
    if (!context || !context->oc)
        return EE_MUST_OPEN;
    int result = WriteHeader(context);
    if (result == EE_OK && context->encoder)
        result = EncodeAndWrite(context, NULL);
    if (result != EE_OK)
        return result;
    int trailer = av_write_trailer(context->oc);
    if (!(context->oc->oformat->flags & AVFMT_NOFILE)) {
        int closed = avio_closep(&context->oc->pb);
        if (trailer >= 0)
            trailer = closed;
    }
    avformat_free_context(context->oc);
    context->oc = NULL;
    return trailer < 0 ? MapError(trailer, EE_FINALIZE) : EE_OK;
}
