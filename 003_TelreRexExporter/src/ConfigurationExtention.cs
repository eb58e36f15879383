/*
 * Loads a .env file into the app configuration, then registers S3 and object-store settings as
 * singleton options, using each config type's default value when its required keys are missing.
 */
using Amazon.S3;
using DotNetEnv.Configuration;
using Microsoft.Extensions.Options;
using TelreRex.Exporter.Models;

namespace TelreRex.Exporter;

internal static class ConfigurationExtention
{
    public static void AddExporterConfiguration(this WebApplicationBuilder builder)
    {
        // TraversePath lets DotNetEnv look for the .env file in the base directory and its parent
        // directories.
        _ = builder.Configuration.AddDotNetEnv(Path.Combine(AppContext.BaseDirectory, ".env"), DotNetEnv.LoadOptions.TraversePath());

        string? s3Url = builder.Configuration["S3_URL"];
        string? s3Bucket = builder.Configuration["S3_BUCKET"];
        string? s3AccessKey = builder.Configuration["S3_ACCESS_KEY"];
        string? s3SecretKey = builder.Configuration["S3_SECRET_KEY"];

        // S3 settings are built only when both URL and bucket are present; the access and secret
        // keys may stay null.
        builder.Services.AddSingleton(Options.Create(s3Url is not null && s3Bucket is not null
            ? new S3Config(new (s3Url), s3Bucket, s3AccessKey, s3SecretKey)
            : default));

        string? objectStoreUrl = builder.Configuration["OBJECT_STORE_URL"];

        builder.Services.AddSingleton(Options.Create(objectStoreUrl is not null
            ? new ObjectStoreConfig(new(objectStoreUrl))
            : default));
    }
}
