/*
 * Talks to an access-control web server over HTTP. As a hosted background service it logs in at
 * start-up and retries every ten seconds until the server accepts it. Other code gets the bearer
 * token and typed reads of staff, visitors, verify points, cars and device schemas. Each JSON read
 * goes through one private helper that, on a 401, logs in again and repeats the request once.
 * Login puts the bearer header on the single shared HttpClient, so every later request carries the
 * newest token. The list and schema methods report failures to the caller's reporter and return
 * null, while the person stream reports photo failures per person and goes on.
 */
using Microsoft.Extensions.Options;
using TelreRex.Integrations.PercoWeb.Interfaces;
using TelreRex.Integrations.PercoWeb.Interfaces.Reporters;
using TelreRex.Integrations.PercoWeb.Models;
using TelreRex.Integrations.PercoWeb.Models.Perco;
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;

namespace TelreRex.Integrations.PercoWeb.Services
{
    public class PercoWebSdkService : BackgroundService, IPercoWebSdkService
    {
        private readonly HttpClient _httpClient;
        private readonly IOptionsMonitor<PercoWebServer> _optionsMonitor;
        private readonly IReportersFactory _reportersFactory;
        /// <summary>
        /// This completes only once, on the first successful login. Later logins update
        /// CurrentToken, but TrySetResult does nothing then. RunContinuationsAsynchronously keeps
        /// waiting callers from running inline inside AuthAsync.
        /// </summary>
        private readonly TaskCompletionSource<string> _authentication = new(TaskCreationOptions.RunContinuationsAsynchronously);


        public PercoWebSdkService(HttpClient httpClient, 
            IOptionsMonitor<PercoWebServer> optionsMonitor, IReportersFactory reportersFactory)
        {
            _httpClient = httpClient;
            _optionsMonitor = optionsMonitor;
            _reportersFactory = reportersFactory;

            // The base address is read once here. Credentials, by contrast, are read from
            // CurrentValue on every login, so changes to them take effect without a restart.
            _httpClient.BaseAddress = _optionsMonitor.CurrentValue.Uri;            
        }

        /// <summary>
        /// Null until the first successful login.
        /// </summary>
        public string CurrentToken { get; private set; }

        /// <summary>
        /// Completes once the service has logged in to the access-control server, with the token of
        /// its latest login.
        /// </summary>
        public async Task<string> WaitForAuthenticationAsync(CancellationToken cancellationToken)
        {
            // Throws OperationCanceledException if cancelled before any login. Once released, it
            // returns CurrentToken rather than the task result, so a token from a later re-login
            // is what callers get.
            await _authentication.Task.WaitAsync(cancellationToken);
            return CurrentToken;
        }

        /// <summary>
        /// Logs in when the service starts, and again every ten seconds until the server lets it in.
        /// </summary>
        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            // The reporter context is disposed when the loop ends, either after the first success
            // or when Task.Delay throws on cancellation.
            using var reporterContext = _reportersFactory.Create<IPercoWebServerConnectionReporter, PercoWebSdkService>();
            while (!await AuthAsync(reporterContext.Reporter, stoppingToken))
                await Task.Delay(TimeSpan.FromSeconds(10), stoppingToken);
        }

        private async IAsyncEnumerable<PersonWithPhoto> GetPersonsAsync(string endPoint, IPercoWebServerConnectionReporter percoWebServerConnectionReporter, [System.Runtime.CompilerServices.EnumeratorCancellation] CancellationToken cancellationToken = default)
        {
            // Starting at 1 makes the first page load. After that, table.Total acts as the page
            // count: with Total 3, pages 1 to 3 are fetched, 50 rows each.
            uint total = 1;
            for (uint page = 1; page <= total; page++)
            {
                // The endpoint already carries a query string, which is why paging is appended
                // with "&".
                var table = await GetFromJsonAsync<Table>($"{endPoint}&rows=50&page={page}", percoWebServerConnectionReporter, cancellationToken);

                // A null table ends the whole stream, even in the middle of the pages.
                if (table == null) yield break;

                total = table.Total;

                foreach (var person in table.Rows)
                {
                    string photoPerco = person.Photo;
                    // A person with no photo path is yielded with a null photo, and no image
                    // request is made.
                    if (string.IsNullOrWhiteSpace(photoPerco))
                    {
                        yield return new PersonWithPhoto(person.Id, person.Fio, null);
                        continue;
                    }

                    var photoPathSegments = photoPerco.Split('/');
                    // The path is split on '/' and index 5 is used as the field id. For example,
                    // "/api/x/y/z/12" splits to ["", "api", "x", "y", "z", "12"], giving "12". A
                    // path with fewer than six segments falls back to "0".
                    string photoFieldId = photoPathSegments.Length >= 6 ? photoPathSegments[5] : "0";

                    // This call goes straight to the HttpClient, not through GetFromJsonAsync. A
                    // 401 here therefore causes no re-login; it reaches the error branch below.
                    var photoResponse = await _httpClient.GetAsync($"api/users/{person.Id}/image?field_id={photoFieldId}", cancellationToken);
                    if (photoResponse.IsSuccessStatusCode)
                    {
                        var jsonImage = await photoResponse.Content.ReadFromJsonAsync<PhotoBase64>(cancellationToken);

                        string[]? imageFormatSplit = jsonImage?.Image.Split(',');

                        // The image string must split on ',' into exactly two parts, and the
                        // second part is decoded as base64. Any other shape yields a null photo.
                        // Invalid base64 throws and ends the enumeration.
                        byte[]? photoBuffer = (imageFormatSplit != null && imageFormatSplit.Length == 2) ?
                            Convert.FromBase64String(imageFormatSplit[1]) :
                            null;

                        yield return new PersonWithPhoto(person.Id, person.Fio, photoBuffer);
                        continue;
                    }

                    // On a failed photo request the person is not yielded at all. The error body
                    // is reported, with an empty string when no error text can be read, and the
                    // loop moves on to the next row.
                    var photoResponseError = await photoResponse.Content.ReadFromJsonAsync<RequestError>(cancellationToken);
                    percoWebServerConnectionReporter.PercoWebServerRequestError(photoResponseError?.Error ?? string.Empty);
                }
            }
        }

        public async IAsyncEnumerable<PersonWithPhoto> GetPersonsAsync(IPercoWebServerConnectionReporter percoWebServerConnectionReporter, [System.Runtime.CompilerServices.EnumeratorCancellation] CancellationToken cancellationToken = default)
        {
            // Staff are streamed first. Visitors follow only if the operator's permissions include
            // the visitor-list right.
            await foreach (var person in GetPersonsAsync("api/users/staff/table?status=active", percoWebServerConnectionReporter, cancellationToken))
                yield return person;

            var permissions = await GetFromJsonAsync<Permissions>(
            "api/users/operators/permissions", percoWebServerConnectionReporter, cancellationToken);

            // If permissions are null or lack that field, the stream stops after staff.
            if (permissions?.UsersVisitorListGet == null)
                yield break;

            await foreach (var person in GetPersonsAsync("api/users/visitor/table?status=active", percoWebServerConnectionReporter, cancellationToken))
                yield return person;
        }

        public async Task<IReadOnlyList<VerifyPoint>?> GetVerifyPointsAsync(IPercoWebServerConnectionReporter percoWebServerConnectionReporter, CancellationToken cancellationToken)
        {
            try
            {
                // Any exception, including cancellation, is caught here, passed to Report and
                // turned into a null result.
                return await GetFromJsonAsync<IReadOnlyList<VerifyPoint>>("api/verify/points/list", percoWebServerConnectionReporter, cancellationToken);
            }
            catch (Exception ex)
            {
                Report(ex, percoWebServerConnectionReporter);
                return null;
            }
        }

        /// <summary>
        /// The same list with the fields of each point's reader: template, device and direction.
        /// </summary>
        public async Task<IReadOnlyList<VerifyPointInternal>?> GetVerifyPointsInternalAsync(IPercoWebServerConnectionReporter percoWebServerConnectionReporter, CancellationToken cancellationToken)
        {
            try
            {
                // Same endpoint as GetVerifyPointsAsync, deserialized into the richer model.
                return await GetFromJsonAsync<IReadOnlyList<VerifyPointInternal>>("api/verify/points/list", percoWebServerConnectionReporter, cancellationToken);
            }
            catch (Exception ex)
            {
                Report(ex, percoWebServerConnectionReporter);
                return null;
            }
        }

        public async Task<IReadOnlyList<Car>?> GetCarsAsync(uint userId, IPercoWebServerConnectionReporter percoWebServerConnectionReporter, CancellationToken cancellationToken)
        {
            try
            {
                return await GetFromJsonAsync<IReadOnlyList<Car>>($"api/users/car/{userId}", percoWebServerConnectionReporter, cancellationToken);
            }
            catch (Exception ex)
            {
                Report(ex, percoWebServerConnectionReporter);
                return null;
            }
        }

        public async Task<DeviceSchema?> GetDeviceSchemaAsync(uint deviceId, IPercoWebServerConnectionReporter percoWebServerConnectionReporter, CancellationToken cancellationToken)
        {
            try
            {
                return await GetFromJsonAsync<DeviceSchema>($"api/devices/{deviceId}/schema", percoWebServerConnectionReporter, cancellationToken);
            }
            catch (Exception ex)
            {
                Report(ex, percoWebServerConnectionReporter);
                return null;
            }
        }

        public async Task<bool> AuthAsync(IPercoWebServerConnectionReporter percoWebServerConnectionReporter, CancellationToken cancellationToken)
        {
            try
            {
                // The credentials are serialized with the Web defaults, which use camelCase names.
                var response = await _httpClient.PostAsJsonAsync("api/system/auth", _optionsMonitor.CurrentValue.Credentials, JsonSerializerOptions.Web, cancellationToken);
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadFromJsonAsync<AuthResult>(cancellationToken);

                    // A success status with a null body still returns true, but it leaves the
                    // header, the token and the waiters unchanged.
                    if (result != null)
                    {
                        // The header is set on the shared client, so every later request and every
                        // concurrent caller uses this token.
                        _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", result.Token);
                        CurrentToken = result.Token;
                        _authentication.TrySetResult(result.Token);
                    }

                    return true;
                }
                else
                {
                    // If the error body is not valid JSON, reading it throws, and the catch below
                    // reports that instead.
                    var resultError = await response.Content.ReadFromJsonAsync<RequestError>(cancellationToken);
                    percoWebServerConnectionReporter.PercoWebServerRequestError(resultError?.Error ?? string.Empty);
                }
            }
            catch (Exception ex)
            {
                Report(ex, percoWebServerConnectionReporter);
            }

            return false;
        }

        /// <summary>
        /// A refused token (the server restarted, the token expired) logs in again, and the request
        /// is made once more.
        /// </summary>
        private async Task<T?> GetFromJsonAsync<T>(string requestUri, IPercoWebServerConnectionReporter percoWebServerConnectionReporter, CancellationToken cancellationToken)
        {
            try
            {
                // Only a 401 is intercepted. Any other status or failure propagates to the caller.
                return await _httpClient.GetFromJsonAsync<T>(requestUri, cancellationToken);
            }
            catch (HttpRequestException exception) when (exception.StatusCode == HttpStatusCode.Unauthorized)
            {
                // If the re-login fails, the original 401 is rethrown.
                if (!await AuthAsync(percoWebServerConnectionReporter, cancellationToken))
                    throw;
            }
            // The retry is not guarded, so a second 401 propagates. An empty JSON "null" body
            // yields default.
            return await _httpClient.GetFromJsonAsync<T>(requestUri, cancellationToken);
        }

        /// <summary>
        /// A server that does not answer and a refused token have messages of their own.
        /// </summary>
        private void Report(Exception exception, IPercoWebServerConnectionReporter percoWebServerConnectionReporter)
        {
            // A StatusCode of null means no HTTP response arrived, such as a refused connection or
            // DNS failure. Everything else, including cancellation and JSON errors, goes to
            // UnknowException.
            if (exception is HttpRequestException { StatusCode: HttpStatusCode.Unauthorized })
                percoWebServerConnectionReporter.PercoWebServerUnauthorized(_httpClient.BaseAddress!);
            else if (exception is HttpRequestException { StatusCode: null })
                percoWebServerConnectionReporter.PercoWebServerConnectionError(_httpClient.BaseAddress!);
            else
                percoWebServerConnectionReporter.UnknowException(exception);
        }
    }
}
