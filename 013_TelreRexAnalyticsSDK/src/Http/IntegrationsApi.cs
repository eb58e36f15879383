/*
 * Reads and updates three groups of integration settings over HTTP: Parsec settings at the base
 * route itself, and Kafka and license-server configuration at sub-paths under it. Each method
 * passes the request parameters, the serializer settings held by ApiBase and the cancellation
 * token to the shared HttpMethods helper, and returns its task unchanged.
 */
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TelreRex.Analytics.SDK.HttpApi;
using TelreRex.Analytics.SDK.HttpApi.ApiCollection;

namespace TelreRex.Analytics.SDK.Http;

public class IntegrationsApi : ApiBase
{
    /// <summary>
    /// Set once in the constructor and used by every request method.
    /// </summary>
    private HttpMethods _httpMethods;
    public IntegrationsApi(string route, JsonSerializerSettings jsonSerializerSettings, RequestParameters requestParameters, HttpMethods httpMethods) : base(route, requestParameters, jsonSerializerSettings)
    {
        _httpMethods = httpMethods;
    }

    public Task<ParsecSettings> GetParsecSettingsAsync(RequestParameters parameters, CancellationToken cancellationToken)
    {
        return _httpMethods.JsonGetAsync<ParsecSettings>(BaseRoute, parameters, this.JsonSerializerSettings, cancellationToken);
    }

    /// <summary>
    /// Returns only a bool, unlike the Kafka and license-server updates, which hand back a
    /// configuration object.
    /// </summary>
    public Task<bool> UpdateParsecSettingsAsync(ParsecSettings parsecSettings, RequestParameters parameters, CancellationToken cancellationToken)
    {
        return _httpMethods.JsonPostAsync(parsecSettings, BaseRoute, parameters, this.JsonSerializerSettings, cancellationToken);
    }
    
    public Task<KafkaConfiguration> GetKafkaConfigurationAsync(RequestParameters parameters, CancellationToken cancellationToken)
    {
        // The suffix is appended with no separator, so a BaseRoute of "integrations/" gives
        // "integrations/kafka", while "integrations" would give "integrationskafka".
        return _httpMethods.JsonGetAsync<KafkaConfiguration>(BaseRoute + "kafka", parameters, this.JsonSerializerSettings, cancellationToken);
    }

    public Task<KafkaConfiguration> UpdateKafkaConfigurationAsync(KafkaConfiguration kafkaConfiguration, RequestParameters parameters, CancellationToken cancellationToken)
    {
        // Both type arguments are KafkaConfiguration, so the result is the response body read back
        // as a configuration.
        return _httpMethods.JsonPostWithThrowAsync<KafkaConfiguration, KafkaConfiguration>(kafkaConfiguration, BaseRoute + "kafka", parameters, this.JsonSerializerSettings, cancellationToken);
    }
    
    public Task<LicenseServerConfiguration> GetLicenseServerConfigurationAsync(RequestParameters parameters, CancellationToken cancellationToken)
    {
        return _httpMethods.JsonGetAsync<LicenseServerConfiguration>(BaseRoute + "licenseServer", parameters, this.JsonSerializerSettings, cancellationToken);
    }

    public Task<LicenseServerConfiguration> UpdateLicenseServerConfigurationAsync(LicenseServerConfiguration kafkaConfiguration, RequestParameters parameters, CancellationToken cancellationToken)
    {
        // Posts to the "licenseServer" sub-path, which is joined to BaseRoute the same way as
        // "kafka".
        return _httpMethods.JsonPostWithThrowAsync<LicenseServerConfiguration, LicenseServerConfiguration>(kafkaConfiguration, BaseRoute + "licenseServer", parameters, this.JsonSerializerSettings, cancellationToken);
    }
}
