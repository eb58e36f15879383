using Microsoft.Extensions.Logging;
using TelreRex.Enterprise.SDK.API;
using TelreRex.Enterprise.SDK.Core;
using TelreRex.Enterprise.SDK.Models;
using TelreRex.Enterprise.SDK.Properties.PublishProfiles;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http.Headers;
using System.Runtime.Versioning;
using System.Security.Cryptography.X509Certificates;

namespace TelreRex.Enterprise.SDK
{
    /// <summary>
    /// Клиент для доступа к веб-интерфейсу сервера Enterprise
    /// </summary>
    public class EnterpriseServiceHttp : IDisposable
    {
        /// <summary>
        /// Клиент для запросов
        /// </summary>
        private readonly HttpClientInternal _httpClientInternal;

        /// <summary>
        /// Базовый адрес для запросов
        /// </summary>
        public Uri Address { get; }

        /// <summary>
        /// API для аутентификации
        /// </summary>
        public AuthenticationApi AuthenticationApi { get; }

        /// <summary>
        /// API для аутентификации для анаилитических серверов
        /// </summary>
        public AnalyticsServerAuthenticationApi AnalyticsServerAuthenticationApi { get; }

        /// <summary>
        /// API для аутентификации для NVR серверов
        /// </summary>
        public NvrServerAuthenticationApi NvrServerAuthenticationApi { get; }

        /// <summary>
        /// API заявок на подключение серверов/каналов и изменение прав текущим пользователем
        /// </summary>
        public AvailableVideoServersApi AvailableVideoServersApi { get; }

        /// <summary>
        /// API заявок на подключение аналитических серверов и изменение прав текущим пользователем
        /// </summary>
        public AvailableAnalyticsServersApi AvailableAnalyticsServersApi { get; }

        /// <summary>
        /// API заявок на подключение NVR серверов и изменение прав текущим пользователем
        /// </summary>
        public AvailableNvrServersApi AvailableNvrServersApi { get; }

        /// <summary>
        /// API для работы с клиентскими настройками
        /// </summary>
        public ClientSettingsApi ClientSettingsApi { get; }

        /// <summary>
        /// API для заявок на подключение серверов
        /// </summary>
        public AcquireApproveApi AcquireApproveApi { get; }

        /// <summary>
        /// API для управления профилями
        /// </summary>
        public UsersProfilesApi UsersProfilesApi { get; }

        /// <summary>
        /// API для управления группами пользователей сервера
        /// </summary>
        public UserGroupsApi UserGroupsApi { get; }

        /// <summary>
        /// API для управления пользователями сервера
        /// </summary>
        public UsersApi UsersApi { get; }

        /// <summary>
        /// API для управления ролями сервера
        /// </summary>
        public RolesApi RolesApi { get; }

        /// <summary>
        /// API для резервирования каналов на указанном цифровом видеосервере для указанного пользователя
        /// </summary>
        public ChannelsReservingApi ChannelsReservingApi { get; }

        /// <summary>
        /// API для управления серверами
        /// </summary>
        public VideoServersApi VideoServersApi { get; }

        /// <summary>
        /// API для управления аналитическими серверами
        /// </summary>
        public AnalyticsServersApi AnalyticsServersApi { get; }

        /// <summary>
        /// API для управления серверами NVR
        /// </summary>
        public NvrServersApi NvrServersApi { get; }

        /// <summary>
        /// API для работы с подпиской на события
        /// </summary>
        public EventsSubscriptionApi EventsSubscriptionApi { get; }

        /// <summary>
        /// API для получения общей статистики
        /// </summary>
        public StatusApi StatusApi { get; }

        /// <summary>
        /// API для получения аудита разрешений для видеосерверов
        /// </summary>
        public VideoServersPermissionAuditApi VideoServersPermissionAuditApi { get; }

        /// <summary>
        /// API для получения аудита разрешений для аналитических серверов
        /// </summary>
        public AnalyticsServersPermissionAuditApi AnalyticsServersPermissionAuditApi { get; }

        /// <summary>
        /// API для получения аудита разрешений для NVR серверов
        /// </summary>
        public NvrServersPermissionAuditApi NvrServersPermissionAuditApi { get; }

        /// <summary>
        /// API для получения информации о версиях сервера и компонентов
        /// </summary>
        public VersionInfoApi VersionInfoApi { get; }

        /// <summary>
        /// Metadata для истории
        /// </summary>
        public EventsHandlingHistoryApi EventsHandlingHistoryApi { get; }

        /// <summary>
        /// API Metadata для настроек
        /// </summary>
        public EventsHandlingConfigApi EventsHandlingConfigApi { get; }

        /// <summary>
        /// API для чтения журнала действий пользователей
        /// </summary>
        public UserActionsApi UserActionsApi { get; }

        /// <summary>
        /// Пробует получить текущий токен
        /// </summary>
        /// <param name="token">Текущий токен</param>
        /// <returns>true - если получен токен, false - нет</returns>
        public bool TryGetCurrentToken(out string token) =>
            _httpClientInternal.TryGetCurrentToken(out token);

        /// <summary>
        /// Every API object below gets the same client and base address. Any sign-in state held by
        /// that client is therefore seen by all of them, and disposing this instance affects all of
        /// them.
        /// </summary>
        private EnterpriseServiceHttp(Uri address, HttpClientInternal client)
        {
            Address = address;
            _httpClientInternal = client;
            AuthenticationApi = new AuthenticationApi(_httpClientInternal, address);
            AnalyticsServerAuthenticationApi = new AnalyticsServerAuthenticationApi(_httpClientInternal, address);
            NvrServerAuthenticationApi = new NvrServerAuthenticationApi(_httpClientInternal, address);
            AvailableVideoServersApi = new AvailableVideoServersApi(_httpClientInternal, address);
            AvailableAnalyticsServersApi = new AvailableAnalyticsServersApi(_httpClientInternal, address);
            AvailableNvrServersApi = new AvailableNvrServersApi(_httpClientInternal, address);
            ClientSettingsApi = new ClientSettingsApi(_httpClientInternal, address);
            AcquireApproveApi = new AcquireApproveApi(_httpClientInternal, address);
            UsersProfilesApi = new UsersProfilesApi(_httpClientInternal, address);
            UserGroupsApi = new UserGroupsApi(_httpClientInternal, address);
            UsersApi = new UsersApi(_httpClientInternal, address);
            RolesApi = new RolesApi(_httpClientInternal, address);
            ChannelsReservingApi = new ChannelsReservingApi(_httpClientInternal, address);
            VideoServersApi = new VideoServersApi(_httpClientInternal, address);
            AnalyticsServersApi = new AnalyticsServersApi(_httpClientInternal, address);
            NvrServersApi = new NvrServersApi(_httpClientInternal, address);
            EventsSubscriptionApi = new EventsSubscriptionApi(_httpClientInternal, address);
            StatusApi = new StatusApi(_httpClientInternal, address);
            VideoServersPermissionAuditApi = new VideoServersPermissionAuditApi(_httpClientInternal, address);
            AnalyticsServersPermissionAuditApi = new AnalyticsServersPermissionAuditApi(_httpClientInternal, address);
            NvrServersPermissionAuditApi = new NvrServersPermissionAuditApi(_httpClientInternal, address);
            VersionInfoApi = new VersionInfoApi(_httpClientInternal, address);
            EventsHandlingHistoryApi = new EventsHandlingHistoryApi(_httpClientInternal, address);
            EventsHandlingConfigApi = new EventsHandlingConfigApi(_httpClientInternal, address);
            UserActionsApi = new UserActionsApi(_httpClientInternal, address);
        }

        /// <summary>
        /// Builds the internal client from a handler. Both public factories use this, each passing
        /// its own handler with the certificate check attached.
        /// </summary>
        private EnterpriseServiceHttp(Uri address, HttpMessageHandler handler, ILogger logger)
            : this(address, new HttpClientInternal(handler, logger))
        {
        }

        /// <summary>
        /// Wraps a ready HttpClient instead of a handler. Only the test factory uses this.
        /// </summary>
        private EnterpriseServiceHttp(Uri address, HttpClient httpClient, ILogger logger)
            : this(address, new HttpClientInternal(httpClient, logger))
        {
        }

        /// <inheritdoc />
        public void Dispose() => _httpClientInternal.Dispose();

        /// <summary>
        /// Метод, создающий клиент с аутентификацией Windows NTLM
        /// </summary>
        /// <param name="logger">Журнал отладки</param>
        /// <param name="address">Адрес сервера</param>
        /// <param name="enterpriseServiceHttp">Результат</param>
        /// <returns>true - если создание прошло успешно, иначе false, из-за ошибки логгирования произойдет исключениие</returns>
        [SupportedOSPlatform("windows")]
        public static bool TryCreateWithWindowsAuthentication(
            Uri address,
            ILogger logger,
            [NotNullWhen(true)] out EnterpriseServiceHttp? enterpriseServiceHttp)
        {
            // Validate runs before any handler is created, so a null address returns false without
            // building one. A null logger throws instead of returning false.
            if (!Validate(address, logger))
            {
                enterpriseServiceHttp = null;
                return false;
            }

            // WinHttpHandler is Windows-only, hence the platform attribute. DefaultCredentials
            // sends the identity the process runs under, so sign-in is as the current Windows user
            // and no password is held here.
            var handler = new WinHttpHandler
            {
                ServerCredentials = System.Net.CredentialCache.DefaultCredentials,
                ServerCertificateValidationCallback = ServerCertificateValidationCallback,
            };

            enterpriseServiceHttp = new EnterpriseServiceHttp(address, handler, logger);
            return true;
        }

        /// <summary>
        /// Метод, создающий клиент с JWT авторизацией
        /// </summary>
        /// <param name="logger">Журнал отладки</param>
        /// <param name="address">Адрес сервера</param>
        /// <param name="enterpriseServiceHttp">Результат</param>
        /// <returns>true - если создание прошло успешно, иначе false, из-за ошибки логгирования произойдет исключениие</returns>
        public static bool TryCreateWithJWTAuthentication(
            Uri address,
            ILogger logger,
            [NotNullWhen(true)] out EnterpriseServiceHttp? enterpriseServiceHttp)
        {
            // Same checks, in the same order, as the Windows factory.
            if (!Validate(address, logger))
            {
                enterpriseServiceHttp = null;
                return false;
            }

#pragma warning disable CA2000               
            // Only the certificate check is configured on this handler; it carries no server
            // credentials.
            var handler = new HttpClientHandler
            {
                ServerCertificateCustomValidationCallback = ServerCertificateValidationCallback,
            };
#pragma warning restore CA2000
            enterpriseServiceHttp = new EnterpriseServiceHttp(address, handler, logger);
            return true;
        }

        /// <summary>
        /// The caller's HttpClient is used as given, so the certificate callback below is not
        /// applied to it.
        /// </summary>
        internal static bool TryCreateWithJWTForTests(HttpClient httpClient, Uri address, ILogger logger, [NotNullWhen(true)] out EnterpriseServiceHttp? enterpriseServiceHttp)
        {
            if (!Validate(address, logger))
            {
                enterpriseServiceHttp = null;
                return false;
            }

            enterpriseServiceHttp = new EnterpriseServiceHttp(address, httpClient, logger);
            return true;
        }

        /// <summary>
        /// Used for the long-lived event stream. Cancelling the token ends that request.
        /// </summary>
        internal Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => _httpClientInternal.GetStreamAsync(uri, cancellationToken);

        /// <summary>
        /// Shared by both factories. A certificate is accepted only when the platform's chain and
        /// name checks report no errors, so a self-signed certificate or a host-name mismatch makes
        /// the request fail. The message, certificate and chain arguments are not inspected.
        /// </summary>
        private static bool ServerCertificateValidationCallback(HttpRequestMessage? message,
            X509Certificate2? cert,
            X509Chain? chain,
            System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            if (sslPolicyErrors == System.Net.Security.SslPolicyErrors.None)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Address is checked before logger. With both null, the method returns false and logs
        /// nothing rather than throwing. Only a non-null address with a null logger throws
        /// ArgumentNullException.
        /// </summary>
        private static bool Validate(Uri address, ILogger? logger)
        {
            if (address is null)
            {
                logger?.LogError(Resource.AddressIsNullError);
                return false;
            }
            if (logger is null)
            {
                throw new ArgumentNullException(nameof(logger), Resource.LoggerIsNullError);
            }
            return true;
        }
    }
}
