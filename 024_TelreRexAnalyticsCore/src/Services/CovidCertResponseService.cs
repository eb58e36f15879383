/*
 * Verifies a scanned certificate code against a remote checking service and turns the outcome into
 * an alarm event. RunAsync builds a version-specific requester from the code text, optionally
 * redirects its request to a configured host, then fetches the answer over a shared HttpClient.
 * The body is deserialized with the requester's own converter, and CheckStatus compares the
 * certificate expiry with the scan time. Every failure is logged and reported as an Error event
 * instead of being thrown, so callers always receive an event.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace TelreRex.Analytics.Core.Services;

[Obsolete("Not actual")]
public class CovidCertResponseService : IDisposable
{
    private readonly HttpClient _client;
    private readonly ILogger<CovidCertResponseService> _logger;
    private readonly Uri _verificationServer;

    /// <summary>
    /// The checks go to verificationServer where it is given (a setting), else to the address that
    /// each code's requester names.
    /// </summary>
    public CovidCertResponseService(ILogger<CovidCertResponseService> logger, Uri verificationServer = null)
    {
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        _verificationServer = verificationServer;
        
        // Proxy access uses the process's default credentials, and redirects are followed
        // automatically.
        var proxy = new HttpClientHandler
        {
            DefaultProxyCredentials = CredentialCache.DefaultCredentials,
            UseProxy = true,
            AllowAutoRedirect = true
        };
        
        _client = new HttpClient(proxy);
        // A check that takes longer than two seconds is aborted, and RunAsync's catch turns it
        // into an Error event.
        _client.Timeout = TimeSpan.FromSeconds(2);
    }

    /// <summary>
    /// A new Guid is made on every read, so each returned event carries its own condition id.
    /// </summary>
    private static AlarmConditionDescription Condition => new AlarmConditionDescription(Guid.NewGuid(), "Верификация QR кода", string.Empty);

    public async Task<QrVerificationAlarmEvent> RunAsync(int channelID, QrVerificationEvent codeEvent, CancellationToken token)
    {
        var eventTime = codeEvent.EventTime;
        var url = codeEvent.Text;
        
        try
        {
            var covidCert = CovidRequesterFactory.Create(url);
            var requestUri = covidCert.GetApiUri();
            // Only the scheme, host and port are replaced; the requester's path and query are
            // kept, so the same API call goes to the configured server.
            if (_verificationServer != null)
                requestUri = new Uri(_verificationServer, requestUri.PathAndQuery);
            
            var response = await _client.GetAsync(requestUri, token);

            // Only 200 counts as an answer; any other status, including other 2xx codes, is thrown
            // so it takes the Error path below.
            if (response.StatusCode != HttpStatusCode.OK)
            {
                throw new InvalidOperationException("Verification service returned wrong answer");
            }

            var responseText = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            
            var data = ReadMessageBody(responseText, covidCert.Converter);
            var status = CheckStatus(eventTime, data);
            
            return new QrVerificationAlarmEvent(Condition, eventTime, codeEvent, data, status, channelID);
        }
        catch (Exception ex)
        {
            // Parse errors of the code, network errors, timeouts, cancellation, bad JSON and a
            // missing body all arrive here and produce an Error event with no data.
            _logger.LogError(ex, ex.Message);
            return new QrVerificationAlarmEvent(Condition, eventTime, codeEvent, null, QrVerificationStatus.Error, channelID);
        }
    }

    private static QrVerificationStatus CheckStatus(DateTime eventTime, QrVerificationData data)
    {
        // An expiry strictly later than the event time is Ok; an expiry equal to or before it
        // is Expired.
        if (data.ExpiredAt > eventTime)
        {
            return QrVerificationStatus.Ok;
        }
        
        return QrVerificationStatus.Expired;
    }

    private static QrVerificationData ReadMessageBody(string jsonContent, JsonConverter jsonConverter)
    { 
        // The converter comes from the requester, so each API version's JSON shape is mapped onto
        // the same QrVerificationData.
        return JsonConvert.DeserializeObject<QrVerificationData>(jsonContent, jsonConverter);
    }
    
    public void Dispose()
    {
        _client?.Dispose();
    }
}
