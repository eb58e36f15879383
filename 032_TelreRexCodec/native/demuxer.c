/*
 * Demuxer exports: the first video stream of a file, packet by packet, for VideoFilePlayer and
 * MediaExtractor. Errors are VideoPlayerException.FileCodeError values.
 */
#include "native.h"

enum { FE_OK = 0, FE_FIND_DECODER = 1, FE_FIND_STREAM = 2, FE_ALLOC_PACKET = 3, FE_END_FILE = 5,
       FE_INVALID_DATA = 6 };

typedef struct Demuxer {
    AVFormatContext *ic;
    AVPacket *packet;
    int stream;
} Demuxer;

EXPORT void Demuxer_Close(Demuxer *demuxer)
{
    if (!demuxer)
        return;
    avformat_close_input(&demuxer->ic);
    av_packet_free(&demuxer->packet);
    av_free(demuxer);
}

EXPORT int Demuxer_Open(const char *fileName, Demuxer **result)
{
    *result = NULL;
    Demuxer *demuxer = av_mallocz(sizeof(Demuxer));
    if (!demuxer || !(demuxer->packet = av_packet_alloc())) {
        Demuxer_Close(demuxer);
        return FE_ALLOC_PACKET;
    }
    if (avformat_open_input(&demuxer->ic, fileName, NULL, NULL) < 0
        || avformat_find_stream_info(demuxer->ic, NULL) < 0) {
        Demuxer_Close(demuxer);
        return FE_INVALID_DATA;
    }
    const AVCodec *codec = NULL;
    demuxer->stream = av_find_best_stream(demuxer->ic, AVMEDIA_TYPE_VIDEO, -1, -1, &codec, 0);
    if (demuxer->stream < 0) {
        int error = demuxer->stream == AVERROR_DECODER_NOT_FOUND ? FE_FIND_DECODER : FE_FIND_STREAM;
        Demuxer_Close(demuxer);
        return error;
    }
    *result = demuxer;
    return FE_OK;
}

EXPORT int Demuxer_GetCodecId(Demuxer *demuxer)
{
    return demuxer->ic->streams[demuxer->stream]->codecpar->codec_id;
}

EXPORT AVCodecParameters *Demuxer_GetCodecParameters(Demuxer *demuxer)
{
    return demuxer->ic->streams[demuxer->stream]->codecpar;
}

EXPORT double Demuxer_GetFps(Demuxer *demuxer)
{
    AVStream *stream = demuxer->ic->streams[demuxer->stream];
    AVRational rate = av_guess_frame_rate(demuxer->ic, stream, NULL);
    return rate.num > 0 && rate.den > 0 ? av_q2d(rate) : 25.0;
}

/* The container's count, or the duration times the frame rate when it gives none. */
EXPORT int64_t Demuxer_GetFrameCount(Demuxer *demuxer)
{
    AVStream *stream = demuxer->ic->streams[demuxer->stream];
    if (stream->nb_frames > 0)
        return stream->nb_frames;
    double seconds = stream->duration != AV_NOPTS_VALUE
        ? stream->duration * av_q2d(stream->time_base)
        : demuxer->ic->duration / (double)AV_TIME_BASE;
    return seconds > 0 ? (int64_t)(seconds * Demuxer_GetFps(demuxer) + 0.5) : 0;
}

static void ToMilliseconds(Demuxer *demuxer, int64_t time, int64_t length, int64_t *pts, int64_t *duration)
{
    AVRational timeBase = demuxer->ic->streams[demuxer->stream]->time_base;
    *pts = time != AV_NOPTS_VALUE ? av_rescale_q(time, timeBase, (AVRational){ 1, 1000 }) : 0;
    *duration = av_rescale_q(length, timeBase, (AVRational){ 1, 1000 });
}

/* The time of a frame decoded from this stream's packets, in ms. */
EXPORT void Demuxer_GetFrameTime(Demuxer *demuxer, const AVFrame *frame, int64_t *pts, int64_t *duration)
{
    ToMilliseconds(demuxer, frame->best_effort_timestamp, frame->pkt_duration, pts, duration);
}

/* The next packet of the video stream, owned by the demuxer until the next read; times in ms. */
EXPORT int Demuxer_ReadPacket(Demuxer *demuxer, AVPacket **packet, int64_t *pts, int64_t *duration)
{
    AVPacket *next = demuxer->packet;
    for (;;) {
        av_packet_unref(next);
        int result = av_read_frame(demuxer->ic, next);
        if (result == AVERROR_EOF)
            return FE_END_FILE;
        if (result < 0)
            return FE_INVALID_DATA;
        if (next->stream_index == demuxer->stream)
            break;
    }
    ToMilliseconds(demuxer, next->pts != AV_NOPTS_VALUE ? next->pts : next->dts, next->duration, pts, duration);
    *packet = next;
    return FE_OK;
}

EXPORT int Demuxer_Seek(Demuxer *demuxer, double seconds)
{
    AVStream *stream = demuxer->ic->streams[demuxer->stream];
    int64_t target = (int64_t)(seconds / av_q2d(stream->time_base));
    if (stream->start_time != AV_NOPTS_VALUE)
        target += stream->start_time;
    return av_seek_frame(demuxer->ic, demuxer->stream, target, AVSEEK_FLAG_BACKWARD);
}
