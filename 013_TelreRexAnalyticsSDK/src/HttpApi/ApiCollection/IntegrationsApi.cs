using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TelreRex.Analytics.SDK.Http;

namespace TelreRex.Analytics.SDK.HttpApi.ApiCollection
{
    /// <summary>
    /// Client for integration settings. Each section uses BaseRoute alone or with a suffix appended
    /// without a separator, so BaseRoute must end with '/' for "kafka" and the other suffixes to
    /// form separate path segments.
    /// </summary>
    public class IntegrationsApi : ApiBase
    {
        /// <summary>
        /// API for working with integrations.
        /// </summary>
        public IntegrationsApi(string route, JsonSerializerSettings jsonSerializerSettings, RequestParameters requestParameters, HttpMethods httpMethods)
                : base(route, requestParameters, jsonSerializerSettings)
        {
            // The HTTP helper is shared, not owned by this class.
            this.httpMethods = httpMethods;
        }

        #region PARSEC

        /// <summary>
        /// Получить настройки подключения к серверу
        /// PARSEC
        /// </summary>
        /// <param name="parameters">Параметры запроса: Таймаут</param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        [System.Obsolete("Для обработки запроса нужно перейти на регулируемый параметрами запроса таймауут.")]
        public Task<ParsecSettings> GetParsecSettingsAsync(RequestParameters parameters, CancellationToken cancellationToken)
                => httpMethods.JsonGetAsync<ParsecSettings>(BaseRoute, parameters, JsonSerializerSettings, cancellationToken);

        /// <summary>
        /// Получить настройки подключения к серверу
        /// PARSEC
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public Task<ParsecSettings> GetParsecSettingsAsync(CancellationToken cancellationToken)
                        => httpMethods.JsonGetAsync<ParsecSettings>(BaseRoute, RequestParameters, JsonSerializerSettings, cancellationToken);

        /// <summary>
        /// Обновить настройки подключения к серверу
        /// PARSEC
        /// </summary>
        /// <param name="parsecSettings">Настройки</param>
        /// <param name="parameters">Параметры запроса: Таймаут</param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        [System.Obsolete("Для обработки запроса нужно перейти на регулируемый параметрами запроса таймауут.")]
        public Task<bool> UpdateParsecSettingsAsync(ParsecSettings parsecSettings, RequestParameters parameters, CancellationToken cancellationToken)
                        => httpMethods.JsonPostAsync<ParsecSettings>(parsecSettings, BaseRoute, parameters, JsonSerializerSettings, cancellationToken);

        /// <summary>
        /// Обновить настройки подключения к серверу
        /// PARSEC
        /// </summary>
        /// <param name="parsecSettings">Настройки</param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public Task<bool> UpdateParsecSettingsAsync(ParsecSettings parsecSettings, CancellationToken cancellationToken)
                        => httpMethods.JsonPostAsync<ParsecSettings>(parsecSettings, BaseRoute, RequestParameters, JsonSerializerSettings, cancellationToken);

        #endregion PARSEC

        #region Kafka

        /// <summary>
        /// Gets kafka configuration.
        /// </summary>
        /// <param name="parameters">Request parameters.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Kafka configuration.</returns>
        [System.Obsolete("Для обработки запроса нужно перейти на регулируемый параметрами запроса таймауут.")]
        public Task<KafkaConfiguration> GetKafkaConfigurationAsync(RequestParameters parameters, CancellationToken cancellationToken)
                => httpMethods.JsonGetAsync<KafkaConfiguration>(BaseRoute + "kafka", parameters, JsonSerializerSettings, cancellationToken);


        /// <summary>
        /// Gets kafka configuration.
        /// </summary>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Kafka configuration.</returns>
        public Task<KafkaConfiguration> GetKafkaConfigurationAsync(CancellationToken cancellationToken)
                        => httpMethods.JsonGetAsync<KafkaConfiguration>(BaseRoute + "kafka", RequestParameters, JsonSerializerSettings, cancellationToken);

        /// <summary>
        /// Updates kafka configuration.
        /// </summary>
        /// <param name="kafkaConfiguration">Kafka configuration.</param>
        /// <param name="parameters">Request parameters.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Updated kafka configuration.</returns>
        [System.Obsolete("Для обработки запроса нужно перейти на регулируемый параметрами запроса таймауут.")]
        public Task<KafkaConfiguration> UpdateKafkaConfigurationAsync(KafkaConfiguration kafkaConfiguration, RequestParameters parameters, CancellationToken cancellationToken)
                        => httpMethods.JsonPostWithThrowAsync<KafkaConfiguration, KafkaConfiguration>(kafkaConfiguration, BaseRoute + "kafka", parameters, JsonSerializerSettings, cancellationToken);

        /// <summary>
        /// Updates kafka configuration.
        /// </summary>
        /// <param name="kafkaConfiguration">Kafka configuration.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Updated kafka configuration.</returns>
        public Task<KafkaConfiguration> UpdateKafkaConfigurationAsync(KafkaConfiguration kafkaConfiguration, CancellationToken cancellationToken)
                        => httpMethods.JsonPostWithThrowAsync<KafkaConfiguration, KafkaConfiguration>(kafkaConfiguration, BaseRoute + "kafka", RequestParameters, JsonSerializerSettings, cancellationToken);

        #endregion Kafka

        #region TelreRex license server

        /// <summary>
        /// Gets nv license server configuration.
        /// </summary>
        /// <param name="parameters">Request parameters.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>License Server configuration.</returns>
        [System.Obsolete("Для обработки запроса нужно перейти на регулируемый параметрами запроса таймауут.")]
        public Task<LicenseServerConfiguration> GetLicenseServerConfigurationAsync(
            RequestParameters parameters,
            CancellationToken cancellationToken)
            => httpMethods.JsonGetAsync<LicenseServerConfiguration>(BaseRoute + "licenseServer", parameters, JsonSerializerSettings, cancellationToken);


        /// <summary>
        /// Gets nv license server configuration.
        /// </summary>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>License Server configuration.</returns>
        public Task<LicenseServerConfiguration> GetLicenseServerConfigurationAsync(CancellationToken cancellationToken)
                        => httpMethods.JsonGetAsync<LicenseServerConfiguration>(BaseRoute + "licenseServer", RequestParameters, JsonSerializerSettings, cancellationToken);

        /// <summary>
        /// Updates license server configuration.
        /// </summary>
        /// <param name="kafkaConfiguration">License Server configuration.</param>
        /// <param name="parameters">Request parameters.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Updated license server configuration.</returns>
        [System.Obsolete("Для обработки запроса нужно перейти на регулируемый параметрами запроса таймауут.")]
        public Task<LicenseServerConfiguration> UpdateLicenseServerConfigurationAsync(LicenseServerConfiguration kafkaConfiguration, RequestParameters parameters, CancellationToken cancellationToken)
                        => httpMethods.JsonPostWithThrowAsync<LicenseServerConfiguration, LicenseServerConfiguration>(kafkaConfiguration, BaseRoute + "licenseServer", parameters, JsonSerializerSettings, cancellationToken);


        /// <summary>
        /// Updates license server configuration.
        /// </summary>
        /// <param name="kafkaConfiguration">License Server configuration.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Updated license server configuration.</returns>
        public Task<LicenseServerConfiguration> UpdateLicenseServerConfigurationAsync(LicenseServerConfiguration kafkaConfiguration, CancellationToken cancellationToken)
                        => httpMethods.JsonPostWithThrowAsync<LicenseServerConfiguration, LicenseServerConfiguration>(kafkaConfiguration, BaseRoute + "licenseServer", RequestParameters, JsonSerializerSettings, cancellationToken);

        #endregion TelreRex license server

        #region ALPR Core licensee server

        /// <summary>
        /// Gets ALPR Core license server configuration.
        /// </summary>
        /// <param name="parameters">Request parameters.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>License Server configuration.</returns>
        [System.Obsolete("Для обработки запроса нужно перейти на регулируемый параметрами запроса таймауут.")]
        public Task<AlprCoreLicenseServerConfiguration> GetAlprCoreLicenseServerConfigurationAsync(
            RequestParameters parameters,
            CancellationToken cancellationToken)
        => httpMethods.JsonGetAsync<AlprCoreLicenseServerConfiguration>(BaseRoute + "alprCorelicenseServer", parameters, JsonSerializerSettings, cancellationToken);


        /// <summary>
        /// Gets ALPR Core license server configuration.
        /// </summary>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>License Server configuration.</returns>
        public Task<AlprCoreLicenseServerConfiguration> GetAlprCoreLicenseServerConfigurationAsync(CancellationToken cancellationToken)
                        => httpMethods.JsonGetAsync<AlprCoreLicenseServerConfiguration>(BaseRoute + "alprCorelicenseServer", RequestParameters, JsonSerializerSettings, cancellationToken);

        /// <summary>
        /// Updates ALPR Core license server configuration.
        /// </summary>
        /// <param name="kafkaConfiguration">License Server configuration.</param>
        /// <param name="parameters">Request parameters.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Updated license server configuration.</returns>
        [System.Obsolete("Для обработки запроса нужно перейти на регулируемый параметрами запроса таймауут.")]
        public Task<AlprCoreLicenseServerConfiguration> UpdateAlprCoreLicenseServerConfigurationAsync(
            AlprCoreLicenseServerConfiguration kafkaConfiguration,
            RequestParameters parameters,
            CancellationToken cancellationToken)
                        => httpMethods.JsonPostWithThrowAsync<AlprCoreLicenseServerConfiguration, AlprCoreLicenseServerConfiguration>(kafkaConfiguration, BaseRoute + "alprCorelicenseServer", parameters, JsonSerializerSettings, cancellationToken);


        /// <summary>
        /// Updates ALPR Core license server configuration.
        /// </summary>
        /// <param name="kafkaConfiguration">License Server configuration.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Updated license server configuration.</returns>
        public Task<AlprCoreLicenseServerConfiguration> UpdateAlprCoreLicenseServerConfigurationAsync(
            AlprCoreLicenseServerConfiguration kafkaConfiguration,
            CancellationToken cancellationToken) => httpMethods.JsonPostWithThrowAsync<AlprCoreLicenseServerConfiguration, AlprCoreLicenseServerConfiguration>(kafkaConfiguration, BaseRoute + "alprCorelicenseServer", RequestParameters, JsonSerializerSettings, cancellationToken);
        #endregion ALPR Core licensee server



        /// <summary>
        /// The field is hidden from the debugger's variable views.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly HttpMethods httpMethods;
    }
}
