/*
 * Describes one API call: HTTP method, relative path, completion option and optional body. The
 * method must be non-null and the path non-blank, or the constructor throws. By default the whole
 * response is buffered and no body is sent. The generic form only adds the expected response type.
 */
using System.Net.Http;
using System.Text.Json;

namespace TelreRex.EntityCatalog.SDK.Requests;

public abstract class RequestBase : IRequest
{
    protected RequestBase(HttpMethod method, string path)
    {
        Method = method ?? throw new ArgumentNullException(nameof(method));
        Path = string.IsNullOrWhiteSpace(path) ? throw new ArgumentException("Request path must contain visible characters.", nameof(path)) : path;
    }

    public HttpMethod Method { get; }

    public string Path { get; }

    public virtual HttpCompletionOption CompletionOption => HttpCompletionOption.ResponseContentRead;

    public virtual HttpContent? ToHttpContent(JsonSerializerOptions jsonOptions) => null;
}

public abstract class RequestBase<TResponse> : RequestBase, IRequest<TResponse>
{
    protected RequestBase(HttpMethod method, string path)
        : base(method, path)
    {
    }
}
