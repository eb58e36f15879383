/*
 * Chooses one upload backend the first time Create is called and returns that same instance
 * afterwards. S3 options win, then the HTTP object store, otherwise local file upload. Dispose
 * releases the backend only if it was created and is disposable.
 */
using System.Text.Json;
using Microsoft.Extensions.Options;
using TelreRex.Exporter.Core;
using TelreRex.Exporter.Models;

namespace TelreRex.Exporter.Services;

public sealed class UploadServiceFactory : IUploadServiceFactory, IDisposable
{
    private readonly Lazy<IUploadService> _service;

    public UploadServiceFactory(
        IOptions<JsonSerializerOptions> jsonSerializerOptions,
        IOptions<S3Config> s3Config,
        IOptions<ObjectStoreConfig> objectStoreConfig)
    {
        // ExecutionAndPublication ensures concurrent first calls to Create build only one service.
        _service = new Lazy<IUploadService>(() =>
        {
            if (s3Config.Value is not null)
            {
                return new S3UploadService(s3Config.Value);
            }
            
            if (objectStoreConfig.Value is not null)
            {
                return new HttpUploadService(objectStoreConfig.Value, jsonSerializerOptions.Value);
            }
            
            return new FileUploadService();

        }, LazyThreadSafetyMode.ExecutionAndPublication);
    }

    public IUploadService Create() => _service.Value;

    public void Dispose()
    {
        // Checking IsValueCreated avoids constructing a backend only to dispose it.
        if (_service.IsValueCreated)
        {
            (_service.Value as IDisposable)?.Dispose();
        }
    }
}
