/*
 * Base for requests sent as multipart form data. ToHttpContent creates an empty form, and the
 * subclass fills it through BuildContent using the static Add helpers. Each helper adds nothing
 * for null input, so omitted fields produce no part. Optional values add a third state: a defined
 * Optional with no value is sent as an empty part.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using TelreRex.EntityCatalog.SDK.Models;
using TelreRex.EntityCatalog.SDK.Sys;

namespace TelreRex.EntityCatalog.SDK.Requests;

public abstract class MultipartRequestBase<TResponse>(HttpMethod method, string path) : RequestBase<TResponse>(method, path)
{
    public override HttpContent ToHttpContent(JsonSerializerOptions jsonOptions)
    {
        var content = new MultipartFormDataContent();
        BuildContent(content, jsonOptions);

        return content;
    }

    protected abstract void BuildContent(MultipartFormDataContent content, JsonSerializerOptions jsonOptions);

    protected static void AddString(MultipartFormDataContent content, string name, string? value)
    {
        if (value is null)
        {
            return;
        }

        content.Add(new StringContent(value, Encoding.UTF8), name);
    }

    protected static void AddOptionalString<TValue>(
        MultipartFormDataContent content,
        string name,
        Optional<TValue> value,
        Func<TValue, string?> format)
    {
        if (!value.IsDefined)
        {
            return;
        }

        // A defined Optional whose TryGetValue fails is sent as an empty part, unlike an undefined
        // one, which adds nothing.
        if (!value.TryGetValue(out var typedValue))
        {
            content.Add(new StringContent(string.Empty, Encoding.UTF8), name);
            return;
        }

        // If format returns null, AddString adds no part at all.
        AddString(content, name, format(typedValue));
    }

    protected static void AddJson<TValue>(
        MultipartFormDataContent content,
        JsonSerializerOptions jsonOptions,
        string name,
        TValue? value)
    {
        if (value is null)
        {
            return;
        }

        // The value is serialized with the caller's options and labelled application/json; a
        // collection of ids, for example, becomes a JSON array in one part.
        content.Add(
            new StringContent(JsonSerializer.Serialize(value, jsonOptions), Encoding.UTF8, "application/json"),
            name);
    }

    protected static void AddFile(MultipartFormDataContent content, string name, UploadFile? file)
    {
        if (file is null)
        {
            return;
        }

        var stream = new StreamContent(file.Content);
        // Parse throws if the file's ContentType is not a valid media type.
        stream.Headers.ContentType = MediaTypeHeaderValue.Parse(file.ContentType);
        content.Add(stream, name, file.FileName);
    }
}
