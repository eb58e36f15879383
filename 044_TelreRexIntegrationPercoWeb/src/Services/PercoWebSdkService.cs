using Microsoft.Extensions.Options;
using TelreRex.Integration.PercoWeb.Interfaces;
using TelreRex.Integration.PercoWeb.Interfaces.Reporters;
using TelreRex.Integration.PercoWeb.Models;
using TelreRex.Integration.PercoWeb.Models.Perco;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;

namespace TelreRex.Integration.PercoWeb.Services
{
    public class PercoWebSdkService : IPercoWebSdkService
    {
        private readonly HttpClient _httpClient;
        private readonly IOptionsMonitor<PercoWebServer> _optionsMonitor;


        public PercoWebSdkService(HttpClient httpClient, 
            IOptionsMonitor<PercoWebServer> optionsMonitor)
        {
            _httpClient = httpClient;
            _optionsMonitor = optionsMonitor;

            // BaseAddress is read once here, so later option changes do not move it, while
            // Credentials are reread on each AuthAsync.
            _httpClient.BaseAddress = _optionsMonitor.CurrentValue.Uri;            
        }

        private async IAsyncEnumerable<PersonWithPhoto> GetPersonsAsync(string endPoint, IPercoWebServerConnectionReporter percoWebServerConnectionReporter, [System.Runtime.CompilerServices.EnumeratorCancellation] CancellationToken cancellationToken = default)
        {
            // Starts at 1 so the first page is always requested; after each page it takes the
            // server's Total, which the loop treats as a page count.
            uint total = 1;
            for (uint page = 1; page <= total; page++)
            {
                var staff = await _httpClient.GetFromJsonAsync<Table>($"{endPoint}&rows=50&page={page}", cancellationToken);

                // A null body ends the whole sequence, so later pages are not requested.
                if (staff == null) yield break;

                total = staff.Total;

                foreach (var person in staff.Rows)
                {
                    string photoPerco = person.Photo;
                    if (string.IsNullOrWhiteSpace(photoPerco))
                    {
                        yield return new PersonWithPhoto(person.Id, person.Fio, null);
                        continue;
                    }

                    var photoFieldId = photoPerco.Split('/');
                    // The sixth '/'-separated segment is used as field_id, so "/a/b/c/d/7" gives
                    // "7"; with fewer than six segments "0" is sent.
                    string photoFieldIdString = photoFieldId.Length >= 6 ? photoFieldId[5] : "0";

                    var photoResponse = await _httpClient.GetAsync($"api/users/{person.Id}/image?field_id={photoFieldIdString}", cancellationToken);
                    if (photoResponse.IsSuccessStatusCode)
                    {
                        var jsonImage = await photoResponse.Content.ReadFromJsonAsync<PhotoBase64>(cancellationToken);

                        // Only a value with exactly one comma, as in "prefix,data", is decoded;
                        // any other shape yields the person with a null photo. A tail that is not
                        // valid Base64 makes FromBase64String throw out of the enumeration.
                        string[]? imageFormatSplit = jsonImage?.Image.Split(',');

                        byte[]? photoBuffer = (imageFormatSplit != null && imageFormatSplit.Length == 2) ?
                            Convert.FromBase64String(imageFormatSplit[1]) :
                            null;

                        yield return new PersonWithPhoto(person.Id, person.Fio, photoBuffer);
                        continue;
                    }

                    // When the photo request fails, the error is reported and this person is not
                    // yielded; the loop goes on with the next row.
                    var photoResponseError = await photoResponse.Content.ReadFromJsonAsync<RequestError>(cancellationToken);
                    percoWebServerConnectionReporter.RequestError(photoResponseError?.Error ?? string.Empty);
                }
            }
        }

        public async IAsyncEnumerable<PersonWithPhoto> GetPersonsAsync(IPercoWebServerConnectionReporter percoWebServerConnectionReporter, [System.Runtime.CompilerServices.EnumeratorCancellation] CancellationToken cancellationToken = default)
        {
            await foreach (var person in GetPersonsAsync("api/users/staff/table?status=active", percoWebServerConnectionReporter, cancellationToken))
                yield return person;

            // Permissions are requested only after all staff pages have been read; visitors follow
            // only when UsersVisitorListGet is present.
            var permissions = await _httpClient.GetFromJsonAsync<Permissions>(
            "api/users/operators/permissions", cancellationToken);

            if (permissions?.UsersVisitorListGet == null)
                yield break;

            await foreach (var person in GetPersonsAsync("api/users/visitor/table?status=active", percoWebServerConnectionReporter, cancellationToken))
                yield return person;
        }

        public async Task<IReadOnlyList<VerifyPoint>?> GetVerifyPointsAsync(IPercoWebServerConnectionReporter percoWebServerConnectionErrors, CancellationToken cancellationToken)
        {
            // Non-success statuses throw from GetFromJsonAsync, so they are reported as exceptions
            // and null means failure.
            try
            {
                var verifyPoints = await _httpClient.GetFromJsonAsync<IReadOnlyList<VerifyPoint>>("api/verify/points/list", cancellationToken);
                return verifyPoints;
            }
            catch (Exception ex)
            {
                percoWebServerConnectionErrors.UnknowException(ex);
                return null;
            }
        }

        public async Task<IReadOnlyList<Car>?> GetCarsAsync(uint userId, IPercoWebServerConnectionReporter percoWebServerConnectionErrors, CancellationToken cancellationToken)
        {
            try
            {
                var cars = await _httpClient.GetFromJsonAsync<IReadOnlyList<Car>>($"api/users/car/{userId}", cancellationToken);
                return cars;
            }
            catch (Exception ex)
            {
                percoWebServerConnectionErrors.UnknowException(ex);
                return null;
            }
        }

        public async Task<DeviceSchema?> GetDeviceSchemaAsync(uint deviceId, IPercoWebServerConnectionReporter percoWebServerConnectionReporter, CancellationToken cancellationToken)
        {
            try
            {
                var schema = await _httpClient.GetFromJsonAsync<DeviceSchema>($"api/devices/{deviceId}/schema", cancellationToken);
                return schema;
            }
            catch (Exception ex)
            {
                percoWebServerConnectionReporter.UnknowException(ex);
                return null;
            }
        }

        public async Task<bool> AuthAsync(IPercoWebServerConnectionReporter percoWebServerConnectionErrors, CancellationToken cancellationToken)
        {
            try
            {
                // JsonSerializerOptions.Web sends camelCase property names.
                var response = await _httpClient.PostAsJsonAsync("api/system/auth", _optionsMonitor.CurrentValue.Credentials, JsonSerializerOptions.Web, cancellationToken);
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadFromJsonAsync<AuthResult>(cancellationToken);

                    if (result != null)
                    {
                        // Set on DefaultRequestHeaders so every later call carries the token; if
                        // the body is null, true is still returned with no header set.
                        _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", result.Token);
                    }

                    return true;
                }
                else
                {
                    var resultError = await response.Content.ReadFromJsonAsync<RequestError>(cancellationToken);
                    percoWebServerConnectionErrors.RequestError(resultError?.Error ?? string.Empty);
                }
            }
            catch (Exception ex)
            {
                percoWebServerConnectionErrors.UnknowException(ex);
            }

            return false;
        }
    }
}
