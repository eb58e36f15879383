/*
 * Wraps HttpClient for the video API: a request is a method name plus a query string, JSON replies
 * are deserialized, and archive downloads are streamed into a file. A download opens the output
 * file, streams the response body into it and checks the first chunk for known error pages,
 * throwing the matching exception. On failure the partial file is deleted and the exception
 * rethrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.UnifiedVideoApiClient.Exceptions;

namespace TelreRex.UnifiedVideoApiClient.Assistants;

public static class HttpClientExtensions
{
    /// <summary>
    /// Copies source to destination in bufferSize chunks, but passes the first chunk to
    /// ContentThrowHelper before writing it, so a server error page becomes an exception instead of
    /// file content.
    /// </summary>
    private static async Task CopyWithContentPreviewAsync(this Stream source, Stream destination,
        int bufferSize = 10240,
        CancellationToken cancellationToken = default)
    {
        if (bufferSize < 0)
        {
            throw new ArgumentOutOfRangeException(nameof(bufferSize));
        }

        if (source == null)
        {
            throw new ArgumentNullException(nameof(source));
        }

        if (!source.CanRead)
        {
            throw new InvalidOperationException("'source' is not readable.");
        }

        if (destination == null)
        {
            throw new ArgumentNullException(nameof(destination));
        }

        if (!destination.CanWrite)
        {
            throw new InvalidOperationException("'destination' is not writable.");
        }

        var buffer = new byte[bufferSize];
        var contentChecking = true;
        int bytesRead;
        while ((bytesRead = await source.ReadAsync(buffer, cancellationToken).ConfigureAwait(false)) != 0)
        {
            if (contentChecking)
            {
                // Only the first chunk is inspected, so a message is recognized only at the very
                // start of the body.
                ContentThrowHelper.Throw(buffer);
                contentChecking = false;
            }

            // Only bytesRead bytes are written, since the last read usually fills just part of the
            // buffer.
            await destination.WriteAsync(buffer.AsMemory(0, bytesRead), cancellationToken).ConfigureAwait(false);
        }
    }

    public static Task<TResponse> GetFromJsonAsync<TResponse>(
        this HttpClient client,
        JsonSerializerOptions options,
        string method,
        string argumentKey,
        string argumentValue,
        CancellationToken cancellationToken = default)
    {
        return FromJsonCoreAsync<TResponse>(
            client,
            method,
            options,
            new KeyValuePair<string, string>[] { new(argumentKey, argumentValue) },
            cancellationToken);
    }

    public static Task<TResponse> GetFromJsonAsync<TResponse>(
        this HttpClient client,
        JsonSerializerOptions options,
        string method,
        KeyValuePair<string, string>[]? parameters = null,
        CancellationToken cancellationToken = default)
    {
        return FromJsonCoreAsync<TResponse>(client, method, options, parameters, cancellationToken);
    }

    public static async Task DownloadFileCoreAsync(
        this HttpClient client,
        string method,
        IFileSystem fileSystem,
        KeyValuePair<string, string>[] parameters,
        string outPath,
        CancellationToken cancellationToken)
    {
        string query = QueryBuilder.CreateQueryString(method, parameters);

        try
        {
            // FileMode.Create truncates an existing file, so none of its old bytes remain.
            await using FileSystemStream fileStream = fileSystem.File.Open(outPath, FileMode.Create, FileAccess.Write);
            await client.DownloadDataAsync(query, fileStream, cancellationToken);
        }
        catch (Exception)
        {
            // The stream was disposed on leaving the try block, so the file can be removed here,
            // including after a content error or cancellation.
            fileSystem.File.Delete(outPath);

            throw;
        }
    }

    private static async Task<TResponse> FromJsonCoreAsync<TResponse>(
        this HttpClient client,
        string method,
        JsonSerializerOptions jsonOptions,
        KeyValuePair<string, string>[]? parameters,
        CancellationToken cancellationToken)
    {
        string? query = QueryBuilder.CreateQueryString(method, parameters);
        TResponse? result = await client.GetFromJsonAsync<TResponse>(query, jsonOptions, cancellationToken);
        // A null result, such as a JSON null body, becomes InvalidOperationException, so callers
        // always get a non-null TResponse.
        return result ?? throw new InvalidOperationException();
    }

    private static async Task DownloadDataAsync(
        this HttpClient client,
        string url,
        Stream destination,
        CancellationToken cancellationToken = default)
    {
        using HttpResponseMessage response = await client
            .GetAsync(url, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
        // With ResponseHeadersRead the body is streamed rather than buffered; an error status
        // throws here before any bytes reach the file.
        response.EnsureSuccessStatusCode();

        await using Stream downloadStream = await response.Content
            .ReadAsStreamAsync(cancellationToken);

        await downloadStream.CopyWithContentPreviewAsync(destination,
            cancellationToken: cancellationToken);
    }
}
