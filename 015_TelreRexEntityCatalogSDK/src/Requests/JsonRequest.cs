/*
 * Base for requests that send a body serialized as JSON with the caller's serializer options; a
 * null body throws at construction.
 */
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;

namespace TelreRex.EntityCatalog.SDK.Requests;

public abstract class JsonRequest<TRequest, TResponse>(HttpMethod method, string path, TRequest body) : RequestBase<TResponse>(method, path)
{
    protected TRequest Body { get; } = body ?? throw new ArgumentNullException(nameof(body));

    public override HttpContent ToHttpContent(JsonSerializerOptions jsonOptions) => JsonContent.Create(Body, options: jsonOptions);
}
