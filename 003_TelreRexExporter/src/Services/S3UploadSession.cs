/*
 * Collects written bytes in a fixed 5 MiB array and uploads each full array as a numbered part of
 * an S3 multipart upload, recording the part's ETag. Completion uploads any leftover bytes as the
 * last part and sends the ETag list to assemble the object. Abort cancels the multipart upload on
 * the server. The buffer, offset and part counter are unsynchronised mutable state, so calls must
 * not overlap.
 */
using Amazon.S3;
using Amazon.S3.Model;
using TelreRex.Exporter.Core;

namespace TelreRex.Exporter.Services;

public sealed class S3UploadSession : UploadSessionBase
{
    private readonly IAmazonS3 _s3;
    private readonly string _bucket;
    private readonly string _key;
    private readonly string _uploadId;
    
    private readonly byte[] _buffer;
    private int _bufferOffset;
    private int _partNumber;
    private readonly List<PartETag> _parts = new();
    /// <summary>
    /// S3 requires every part except the last to be at least 5 MiB, so parts are flushed only when
    /// this buffer is full.
    /// </summary>
    private const int PartSize = 5 * 1024 * 1024; // 5MB

    internal S3UploadSession(IAmazonS3 s3, string bucket, string key, string uploadId, string location)
        : base(location)
    {
        _s3 = s3;
        _bucket = bucket;
        _key = key;
        _uploadId = uploadId;
        _buffer = new byte[PartSize];
    }

    protected override async Task WriteInternalAsync(ReadOnlyMemory<byte> data, CancellationToken ct)
    {
        var remainingData = data;

        while (!remainingData.IsEmpty)
        {
            var remainingBufferSpace = _buffer.Length - _bufferOffset;
            // Example: with 4 MiB already buffered, a 3 MiB write copies 1 MiB, flushes a full
            // part, then copies the remaining 2 MiB into the emptied buffer.
            var bytesToWrite = Math.Min(remainingBufferSpace, remainingData.Length);
            var span = remainingData.Span;
            
            span.Slice(0, bytesToWrite).CopyTo(_buffer.AsSpan(_bufferOffset));
            
            _bufferOffset += bytesToWrite;
            remainingData = remainingData.Slice(bytesToWrite);

            if (_bufferOffset == _buffer.Length)
            {
                await FlushPartAsync(ct);
            }
        }
    }

    protected override async Task<IUploadSessionResult> CompleteInternalAsync(CancellationToken ct)
    {
        // Leftover bytes become the final, possibly shorter part; an empty buffer sends no extra
        // part.
        if (_bufferOffset > 0)
        {
            await FlushPartAsync(ct, isFinal: true);
        }

        var completeResponse = await _s3.CompleteMultipartUploadAsync(
            new CompleteMultipartUploadRequest
            {
                BucketName = _bucket,
                Key = _key,
                UploadId = _uploadId,
                PartETags = _parts
            }, ct);
        
        // Any status outside 200–299 is reported as an HttpRequestException.
        if ((int)completeResponse.HttpStatusCode is >= 200 and <= 299)
        {
            return new S3UploadSessionResult(completeResponse.ETag.Trim(), completeResponse.Location.Trim());
        }
        
        throw new HttpRequestException("Upload failed", null, completeResponse.HttpStatusCode);
    }

    protected override async Task AbortInternalAsync(CancellationToken ct)
    {
        await _s3.AbortMultipartUploadAsync(
            new AbortMultipartUploadRequest
            {
                BucketName = _bucket,
                Key = _key,
                UploadId = _uploadId
            }, ct);
    }

    private async Task FlushPartAsync(CancellationToken ct, bool isFinal = false)
    {
        // Part numbers start at 1 and rise by one for each flush, matching the order kept in
        // _parts.
        _partNumber++;
        var length = _bufferOffset;
        
        // The stream wraps the shared buffer directly, so the buffer must not change until the
        // upload call returns, which holds because it is awaited before the offset resets.
        using var ms = new MemoryStream(_buffer, 0, length, writable: false);
        
        var uploadResponse = await _s3.UploadPartAsync(new UploadPartRequest
        {
            BucketName = _bucket,
            Key = _key,
            UploadId = _uploadId,
            PartNumber = _partNumber,
            PartSize = length,
            InputStream = ms,
            IsLastPart = isFinal
        }, ct);
        
        _parts.Add(new PartETag
        {
            PartNumber = _partNumber,
            ETag = uploadResponse.ETag
        });
        
        // The offset resets only after the part upload succeeds, leaving the buffer ready to
        // refill from the start.
        _bufferOffset = 0;
    }
}
