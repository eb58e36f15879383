/*
 * Uri and bucket name are required; both keys default to null.
 */
namespace TelreRex.Exporter.Models;

public sealed record S3Config(Uri Url, string BucketName, string? AccessKey = null, string? SecretKey = null);
