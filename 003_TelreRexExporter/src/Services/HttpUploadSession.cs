/*
 * Streams uploaded bytes into an HTTP PUT request that is already in flight. The constructor
 * starts the send at once, and the multipart body reads from an in-memory pipe that
 * WriteInternalAsync fills. Completing the pipe writer ends the body, after which
 * CompleteInternalAsync waits for the response and parses it, while AbortInternalAsync cancels the
 * send instead. A semaphore lets only one write or completion touch the pipe writer at a time.
 */
using System.IO.Pipelines;
using System.Net.Http.Headers;
using System.Text.Json;
using TelreRex.Exporter.Core;

namespace TelreRex.Exporter.Services;

public sealed class HttpUploadSession : UploadSessionBase
{
    /// <summary>
    /// Back-pressure: a flush waits once 4 MiB sit unread in the pipe and resumes when the HTTP
    /// stack has drained it to 2 MiB, which bounds buffered memory.
    /// </summary>
    private readonly Pipe _pipe = new(new PipeOptions(pauseWriterThreshold: 4 * 1024 * 1024, resumeWriterThreshold: 2 * 1024 * 1024, useSynchronizationContext: false));
    private readonly Task<HttpResponseMessage> _sendTask;
    /// <summary>
    /// PipeWriter does not support concurrent calls, so this one-slot semaphore keeps overlapping
    /// writes or a write racing completion apart.
    /// </summary>
    private readonly SemaphoreSlim _pipeSemaphore = new(1, 1);
    private readonly CancellationTokenSource _cts = new();
    private readonly JsonSerializerOptions _jsonSerializerOptions;
    private readonly UploadSessionParameters _requestSessionParameters;

    private static readonly TimeSpan WriteStallTimeout = TimeSpan.FromMinutes(2);
    private static readonly TimeSpan ResponseTimeout = TimeSpan.FromMinutes(5);

    internal HttpUploadSession(
        HttpClient http,
        Uri endpoint,
        string fileName,
        string contentType,
        UploadSessionParameters requestSessionParameters,
        JsonSerializerOptions jsonSerializerOptions)
        : base($"{endpoint.AbsoluteUri.TrimEnd('/')}/{fileName}")
    {
        _requestSessionParameters = requestSessionParameters;
        _jsonSerializerOptions = jsonSerializerOptions;
        // The request starts before any data is written, and its body stays open until the pipe
        // writer is completed.
        _sendTask = SendAsync(http, endpoint, contentType, fileName, _cts.Token);
    }

    private async Task<HttpResponseMessage> SendAsync(
        HttpClient http,
        Uri endpoint,
        string contentType,
        string filename,
        CancellationToken ct)
    {
        var header = JsonSerializer.Serialize(_requestSessionParameters, _jsonSerializerOptions);
        

        // The request body streams from the pipe reader and reaches end of stream only when the
        // writer side is completed.
        var content = new StreamContent(_pipe.Reader.AsStream())
        {
            Headers = { ContentType = MediaTypeHeaderValue.Parse(contentType) }
        };

        var formContent = new MultipartFormDataContent
        {
            { content, "file", filename }
        };
        
        using var request = new HttpRequestMessage(HttpMethod.Put, endpoint) { Content = formContent };
        // The session parameters travel as a JSON header rather than as a form field.
        request.Headers.Add("X-OSA-Meta", header);
        
        // ResponseHeadersRead lets this task finish once headers arrive, and the body is read
        // later by ResultJsonParser.
        return await http.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, ct);
    }

    protected override async Task WriteInternalAsync(ReadOnlyMemory<byte> data, CancellationToken ct)
    {
        await _pipeSemaphore.WaitAsync(ct);
        try
        {
            using var flushCts = CancellationTokenSource.CreateLinkedTokenSource(ct);
            // If the request does not drain the pipe within two minutes, the pending write or
            // flush is cancelled rather than waiting indefinitely.
            flushCts.CancelAfter(WriteStallTimeout);
            
            await _pipe.Writer.WriteAsync(data, flushCts.Token);
            await _pipe.Writer.FlushAsync(flushCts.Token);
        }
        finally
        {
            _pipeSemaphore.Release();
        }
    }

    protected override async Task<IUploadSessionResult> CompleteInternalAsync(CancellationToken ct)
    {
        await _pipeSemaphore.WaitAsync(ct);
        try
        {
            // Completing the writer ends the request body, which is what lets the server send its
            // response.
            await _pipe.Writer.CompleteAsync();
        }
        finally
        {
            _pipeSemaphore.Release();
        }
        
        // A response that takes longer than five minutes makes WaitAsync throw a TimeoutException.
        var response = await _sendTask.WaitAsync(ResponseTimeout, ct);
        if (response.IsSuccessStatusCode)
        {
            return await ResultJsonParser.ReadAsync(response.Content, ct);
        }
        
        throw new HttpRequestException($"Upload failed: {response.StatusCode}", null, response.StatusCode);
    }

    protected override async Task AbortInternalAsync(CancellationToken ct)
    {
        // Cancelling first stops the request, and completing the writer then releases any reader
        // still waiting for data.
        await _cts.CancelAsync();
        await _pipe.Writer.CompleteAsync();
        
        try
        {
            // Waiting here observes the send task's outcome; any failure is ignored during abort.
            var response = await _sendTask.WaitAsync(ResponseTimeout, ct);
            response.Dispose();
        }
        catch
        {
            // Игнорируем ошибки при аборте
        }
        finally
        {
            _cts.Dispose();
        }
    }
}
