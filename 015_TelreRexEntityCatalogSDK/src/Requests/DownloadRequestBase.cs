/*
 * Base for GET requests that return a DownloadedFile; the call completes once headers arrive, so
 * the body can be read as a stream afterwards.
 */
using System.Net.Http;
using System.Text.Json;
using TelreRex.EntityCatalog.SDK.Models;

namespace TelreRex.EntityCatalog.SDK.Requests;

public abstract class DownloadRequestBase(string path) : RequestBase<DownloadedFile>(HttpMethod.Get, path), IDownloadRequest
{
    public override HttpCompletionOption CompletionOption => HttpCompletionOption.ResponseHeadersRead;
}
