/*
 * Produces an upload service through Create, so callers do not construct one themselves.
 */
using TelreRex.Exporter.Core;

namespace TelreRex.Exporter.Services;

public interface IUploadServiceFactory
{
    IUploadService Create();
}
