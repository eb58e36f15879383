/*
 * Opens S3 multipart uploads against a configured S3-compatible endpoint using path-style
 * addressing. Credentials are anonymous when either key is missing. OpenUploadAsync picks an
 * object key, starts the multipart upload and passes the upload id and a computed object URL to an
 * S3UploadSession. All sessions share this one client, which is disposed with the service.
 */
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Model;
using TelreRex.Exporter.Core;
using TelreRex.Exporter.Models;

namespace TelreRex.Exporter.Services;

public sealed class S3UploadService : IUploadService, IDisposable
{
    private readonly IAmazonS3 _s3Client;
    private readonly string _bucket;

    public S3UploadService(S3Config s3Config)
    {
        var bucketName = s3Config.BucketName;
        var clientConfig = new AmazonS3Config
        {
            ServiceURL = s3Config.Url.AbsoluteUri,
            ForcePathStyle = true,
            UseHttp = s3Config.Url.Scheme == Uri.UriSchemeHttp
        };
        
        AWSCredentials credentials;
        if (string.IsNullOrEmpty(s3Config.AccessKey) || string.IsNullOrEmpty(s3Config.SecretKey))
        {
            credentials = new AnonymousAWSCredentials();
        }
        else
        {
            credentials = new BasicAWSCredentials(s3Config.AccessKey, s3Config.SecretKey);
        }

        _s3Client = new AmazonS3Client(credentials, clientConfig);
        _bucket = bucketName;
    }

    public async Task<IUploadSession> OpenUploadAsync(
        UploadRequest request,
        string contentType = "application/octet-stream",
        CancellationToken ct = default)
    {
        var path = string.IsNullOrEmpty(request.RequestedPath) ? request.FallbackFileName : request.RequestedPath;
        // Only the final name segment becomes the key, so exports/a.csv is stored as a.csv.
        var key = Path.GetFileName(path);
        
        var initiateResponse = await _s3Client.InitiateMultipartUploadAsync(
            new InitiateMultipartUploadRequest
            {
                BucketName = _bucket,
                Key = key,
                ContentType = contentType
            }, ct);

        // Each segment is percent-escaped for the URL, so my file.csv becomes my%20file.csv, while
        // the unescaped key is what S3 receives.
        var encodedParts = key.Split('/').Select(Uri.EscapeDataString).ToArray();
        var encodedKey = string.Join('/', encodedParts);
        var objectUrl = $"{_s3Client.Config.ServiceURL.TrimEnd('/')}/{_bucket}/{encodedKey}";

        return new S3UploadSession(_s3Client, _bucket, key, initiateResponse.UploadId, objectUrl);
    }

    public void Dispose() => _s3Client.Dispose();
}
