/*
 * Muxer exports: one video stream muxed in memory (MPEG-TS); the output grows in a buffer that the
 * context owns until DeleteMuxerContext.
 */
#include "native.h"

/* MuxerType (src/Muxing/MuxerType.cs) and MuxerError (src/Interop/MuxerError.cs). */
enum { MT_MPEGTS = 1 };
enum { ME_OK = 0, ME_TYPE_NOT_SET = 1, ME_OPEN = 2, ME_MUST_OPEN = 3, ME_HEADERS = 4, ME_WRITE = 5 };

typedef struct Muxer {
    AVFormatContext *oc;
    AVPacket *packet;
    uint8_t *buffer;
    int size;
    int capacity;
    int64_t lastDts;
} Muxer;

static int WriteToBuffer(void *opaque, uint8_t *data, int size)
{
    Muxer *muxer = opaque;
    if (muxer->size + size > muxer->capacity) {
        int capacity = FFMAX(muxer->capacity * 2, muxer->size + size + 65536);
        uint8_t *grown = av_realloc(muxer->buffer, capacity);
        if (!grown)
            return AVERROR(ENOMEM);
        muxer->buffer = grown;
        muxer->capacity = capacity;
    }
    memcpy(muxer->buffer + muxer->size, data, size);
    muxer->size += size;
    return size;
}

EXPORT Muxer *CreateMuxerContext(void)
{
    Muxer *muxer = av_mallocz(sizeof(Muxer));
    if (muxer && !(muxer->packet = av_packet_alloc()))
        av_freep(&muxer);
    return muxer;
}

static void CloseOutput(Muxer *muxer)
{
    if (!muxer->oc)
        return;
    if (muxer->oc->pb)
        av_freep(&muxer->oc->pb->buffer);
    avio_context_free(&muxer->oc->pb);
    avformat_free_context(muxer->oc);
    muxer->oc = NULL;
}

EXPORT void DeleteMuxerContext(Muxer *muxer)
{
    if (!muxer)
        return;
    CloseOutput(muxer);
    av_packet_free(&muxer->packet);
    av_free(muxer->buffer);
    av_free(muxer);
}

EXPORT int OpenMuxer(Muxer *muxer, int muxerType, int codecType)
{
    if (!muxer)
        return ME_OPEN;
    if (muxerType != MT_MPEGTS)
        return ME_TYPE_NOT_SET;
    CloseOutput(muxer);
    muxer->size = 0;
    muxer->lastDts = AV_NOPTS_VALUE;
    if (avformat_alloc_output_context2(&muxer->oc, NULL, "mpegts", NULL) < 0)
        return ME_OPEN;
    AVStream *stream = avformat_new_stream(muxer->oc, NULL);
    uint8_t *ioBuffer = av_malloc(4096);
    if (!stream || !ioBuffer) {
        av_free(ioBuffer);
        CloseOutput(muxer);
        return ME_OPEN;
    }
    stream->codecpar->codec_type = AVMEDIA_TYPE_VIDEO;
    stream->codecpar->codec_id = CodecIdFromType(codecType);
    stream->time_base = (AVRational){ 1, 90000 };
    muxer->oc->pb = avio_alloc_context(ioBuffer, 4096, 1, muxer, NULL, WriteToBuffer, NULL);
    if (!muxer->oc->pb) {
        av_free(ioBuffer);
        CloseOutput(muxer);
        return ME_OPEN;
    }
    if (avformat_write_header(muxer->oc, NULL) < 0) {
        CloseOutput(muxer);
        return ME_HEADERS;
    }
    return ME_OK;
}

/* The timestamp is in TimeSpan ticks (100 ns). */
EXPORT int MuxerPush(Muxer *muxer, const uint8_t *data, int size, int64_t timestamp, int isKeyFrame)
{
    if (!muxer || !muxer->oc)
        return ME_MUST_OPEN;
    AVStream *stream = muxer->oc->streams[0];
    AVPacket *packet = muxer->packet;
    if (av_new_packet(packet, size) < 0)
        return ME_WRITE;
    memcpy(packet->data, data, size);
    packet->pts = packet->dts = av_rescale_q(timestamp, (AVRational){ 1, 10000000 }, stream->time_base);
    if (muxer->lastDts != AV_NOPTS_VALUE && packet->dts <= muxer->lastDts)
        packet->pts = packet->dts = muxer->lastDts + 1;
    muxer->lastDts = packet->dts;
    packet->flags = isKeyFrame ? AV_PKT_FLAG_KEY : 0;
    packet->stream_index = 0;
    int result = av_write_frame(muxer->oc, packet);
    av_packet_unref(packet);
    return result < 0 ? ME_WRITE : ME_OK;
}

EXPORT int MuxerFinalize(Muxer *muxer)
{
    if (!muxer || !muxer->oc)
        return ME_MUST_OPEN;
    int result = av_write_trailer(muxer->oc);
    avio_flush(muxer->oc->pb);
    return result < 0 ? ME_WRITE : ME_OK;
}

EXPORT int MuxerGetCurrentPosition(Muxer *muxer)
{
    return muxer ? muxer->size : 0;
}

EXPORT int MuxerGetBufferSize(Muxer *muxer)
{
    return muxer ? muxer->capacity : 0;
}

EXPORT uint8_t *MuxerGetBufferPointer(Muxer *muxer)
{
    return muxer ? muxer->buffer : NULL;
}
