/*
 * ConvertFormats: scales and converts one picture with libswscale, optionally inverting the chroma
 * planes of a 4:2:0 source first (on a copy, since the source may be a decoder's reference).
 */
#include <string.h>
#include <libavutil/imgutils.h>
#include "native.h"

/* NativeMethods.ImageParams and NativeMethods.ConversionParams. */
typedef struct ImageParams {
    uint8_t *data[8];
    int stride[8];
    int width;
    int height;
    int format;
} ImageParams;

typedef struct ConversionParams {
    ImageParams src;
    ImageParams dst;
    int invertYUV420Planes;
    int resizeMode;
} ConversionParams;

static _Thread_local struct SwsContext *cachedContext;

static uint8_t *InvertedCopy(const uint8_t *plane, int stride, int rows)
{
    int size = stride * rows;
    uint8_t *copy = av_malloc(size);
    if (copy)
        for (int i = 0; i < size; i++)
            copy[i] = (uint8_t)~plane[i];
    return copy;
}

/* Returns the height of the converted picture, or 0 or less on failure. */
EXPORT int ConvertFormats(ConversionParams *params)
{
    if (!params)
        return -1;
    ImageParams *src = &params->src, *dst = &params->dst;
    if (src->width <= 0 || src->height <= 0 || dst->width <= 0 || dst->height <= 0
        || src->format < 0 || dst->format < 0 || !src->data[0] || !dst->data[0])
        return -1;

    const uint8_t *planes[4] = { src->data[0], src->data[1], src->data[2], NULL };
    int strides[4] = { src->stride[0], src->stride[1], src->stride[2], 0 };
    uint8_t *inverted[2] = { NULL, NULL };
    if (params->invertYUV420Planes) {
        int chromaRows = (src->height + 1) / 2;
        switch (src->format) {
        case AV_PIX_FMT_YUV420P:
        case AV_PIX_FMT_YUVJ420P:
            planes[2] = inverted[1] = InvertedCopy(src->data[2], src->stride[2], chromaRows);
            /* fall through */
        case AV_PIX_FMT_NV12:
        case AV_PIX_FMT_NV21:
            planes[1] = inverted[0] = InvertedCopy(src->data[1], src->stride[1], chromaRows);
            break;
        }
    }

    int result = -1;
    cachedContext = sws_getCachedContext(cachedContext, src->width, src->height, src->format,
                                         dst->width, dst->height, dst->format,
                                         params->resizeMode, NULL, NULL, NULL);
    if (cachedContext)
        result = sws_scale(cachedContext, planes, strides, 0, src->height, dst->data, dst->stride);

    av_free(inverted[0]);
    av_free(inverted[1]);
    return result;
}
