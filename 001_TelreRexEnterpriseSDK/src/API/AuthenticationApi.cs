/*
 * Exposes the login calls for the API set up with "Auth". Each method builds its endpoint URIs
 * with GetUri and hands them, with the caller's data, to the shared HttpClientInternal, which
 * sends the request. The three public logins (credentials, domain member, NVR) also pass a
 * refresh-token URI and an IReporter. The internal NVR test request posts the login body without
 * either.
 */
using TelreRex.Enterprise.Domain.Shared;
using System.Security.Cryptography;
using TelreRex.Enterprise.SDK.Core;

namespace TelreRex.Enterprise.SDK.API
{
    public class AuthenticationApi : BaseApi
    {
        /// <summary>
        /// Internal, so only code in this assembly can create it; "Auth" goes to BaseApi with the
        /// client and address.
        /// </summary>
        internal AuthenticationApi(HttpClientInternal httpClientInternal, Uri address) : base(httpClientInternal, address, "Auth")
        {
        }

        public Task<WebRequiredResult<string>> LoginAsync(Credentials credentials, IReporter reporter,
            CancellationToken cancellationToken)
        {
            var loginUri = GetUri(@"login");

            // The refresh-token URI is built beside the login URI and passed in the same call.
            var refreshTokenUri = GetUri(@"refresh-token");
            return _httpClientInternal.LoginAsync(loginUri, refreshTokenUri, credentials, reporter, cancellationToken);
        }


        public Task<WebRequiredResult<string>> LoginAsDomainMemberAsync(
            IReporter reporter, CancellationToken cancellationToken)
        {
            var loginUri = GetUri(@"domainMember");

            var refreshTokenUri = GetUri(@"refresh-token");
            return _httpClientInternal.LoginAsDomainMemberAsync(loginUri, refreshTokenUri, reporter,
                cancellationToken);
        }

        /// <summary>
        /// Posts to the same "nvr" endpoint as LoginAsNvrAsync but returns the raw string result,
        /// with no refresh-token URI or reporter.
        /// </summary>
        internal Task<WebRequiredResult<string>> SendNvrLoginRequestForTestAsync(
            NvrLoginRequest loginRequest, CancellationToken cancellationToken)
        {
            var loginUri = GetUri(@"nvr");

            return _httpClientInternal.PostRequiredAsync<NvrLoginRequest, string>(loginUri, loginRequest,
                cancellationToken);
        }

        /// <summary>
        /// Unlike the other logins, this one returns a LoginResult rather than a
        /// WebRequiredResult&lt;string&gt;.
        /// </summary>
        public Task<LoginResult> LoginAsNvrAsync(
            NvrLoginRequest loginRequest, IReporter reporter, CancellationToken cancellationToken)
        {
            var loginUri = GetUri(@"nvr");

            var refreshTokenUri = GetUri(@"refresh-token");
            return _httpClientInternal.LoginAsNvrAsync(loginUri, refreshTokenUri, loginRequest,
                reporter, cancellationToken);
        }

        public record Credentials(string Login, string Password);

        public record NvrLoginRequest(NvrServerId ServerId, string Title, DateTime Time, string Password, byte[] Key);

        /// <summary>
        /// The three public login methods pass this to HttpClientInternal unchanged.
        /// </summary>
        public interface IReporter
        {
            void ParseTokenError(Exception exception);

            void RefreshTokenError(Exception exception);
        }
    }
}
