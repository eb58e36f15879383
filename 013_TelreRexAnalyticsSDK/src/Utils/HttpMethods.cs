/*
 * Sends HTTP requests with optional Basic authorization built from
 * ServerUser.GetEncodedUserCredentials, creating and disposing a new HttpClient on every call. The
 * GET overloads return the response body as a string, while POST, PUT and DELETE go through
 * HttpSendAsync and report whether the status was a success code. Failures surface as SDK
 * exceptions: a timeout or cancellation becomes HttpTimeoutException, a 401 becomes
 * NotAuthException, other transport errors become ConnectFailureException, and the status codes
 * listed in HttpSendAsync become HttpSendErrorException.
 */
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using TelreRex.Analytics.SDK.HttpApi;
using TelreRex.Analytics.SDK.Http;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Analytics.SDK.Utils
{
    public static class HttpMethods
    {
        /// <summary>
        /// This is the scheme name placed before the encoded credentials, so the header reads as
        /// "Basic" followed by the credential string.
        /// </summary>
        const string RequestHeaderKeyBasicTitle = "Basic";

        /// <summary>
        /// This overload enforces HttpClient.Timeout. GetStringAsync throws HttpRequestException on
        /// any non-success status, which is why the catch clauses below see both HTTP errors and
        /// transport errors.
        /// </summary>
        public static async Task<string> HttpGetStringAsync(Uri address, TimeSpan timeOut, ServerUser user)
        {
            using (var httpClient = new HttpClient())
            {
                httpClient.Timeout = timeOut;
                if (user != null)
                {
                    httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(RequestHeaderKeyBasicTitle, user.GetEncodedUserCredentials());
                }
                try
                {
                    return await httpClient.GetStringAsync(address);
                }
                catch (TaskCanceledException)
                {
                    // HttpClient reports an expired Timeout as a TaskCanceledException, and that
                    // is turned into HttpTimeoutException here.
                    throw new HttpTimeoutException("Сервер не отвечает");
                }
                catch (HttpRequestException httpRequestException)
                {
                    // A 401 is recognized only by the literal text "401 (Unauthorized)" in the
                    // exception message. Any other request failure becomes ConnectFailureException
                    // carrying the original message.
                    if (httpRequestException.Message.Contains("401 (Unauthorized)"))
                    {
                        throw new NotAuthException("Ошибка авторизации");
                    }
                    throw new ConnectFailureException($"Ошибка соединения с сервером: {httpRequestException.Message}");
                }
            }
        }

        /// <summary>
        /// This overload sets no Timeout, so the HttpClient default applies and the caller stops
        /// the request through the token. GetAsync does not throw on error statuses, so the body of
        /// a 404 or 500 response is returned as an ordinary string.
        /// </summary>
        public static async Task<string> HttpGetStringAsync(Uri address, ServerUser user, CancellationToken cancellationToken)
        {
            using (var httpClient = new HttpClient())
            {
                if (user != null)
                {
                    httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(RequestHeaderKeyBasicTitle, user.GetEncodedUserCredentials());
                }
                try
                {
                    var httpResponseMessage = await httpClient.GetAsync(address, cancellationToken);
                    return await httpResponseMessage.Content.ReadAsStringAsync();
                }
                catch (TaskCanceledException)
                {
                    // A cancelled token also raises TaskCanceledException, so a caller's own
                    // cancellation is reported as HttpTimeoutException too.
                    throw new HttpTimeoutException("Сервер не отвечает");
                }
                catch (HttpRequestException httpRequestException)
                {
                    if (httpRequestException.Message.Contains("401 (Unauthorized)"))
                    {
                        throw new NotAuthException("Ошибка авторизации");
                    }
                    throw new ConnectFailureException($"Ошибка соединения с сервером: {httpRequestException.Message}");
                }
            }
        }

        /// <summary>
        /// Statuses listed in HttpSendAsync throw before this line is reached, so false is returned
        /// only for unlisted non-success codes. For example, a 429 returns false, while a 404
        /// throws HttpSendErrorException.
        /// </summary>
        public static async Task<bool> HttpPostStringAsync(Uri address, TimeSpan timeOut, StringContent stringContent, ServerUser user)
        {
            var result = await HttpSendAsync(address, HttpMethod.Post, HttpCompletionOption.ResponseHeadersRead, stringContent, user, timeOut);
            return result.IsSuccessStatusCode;
        }

        public static async Task<bool> HttpPutStringAsync(Uri address, TimeSpan timeOut, StringContent stringContent, ServerUser user)
        {
            var result = await HttpSendAsync(address, HttpMethod.Put, HttpCompletionOption.ResponseHeadersRead, stringContent, user, timeOut);
            return result.IsSuccessStatusCode;
        }

        /// <summary>
        /// Passes null content, so the DELETE request is sent without a body.
        /// </summary>
        public static async Task<bool> HttpDeleteAsync(Uri address, TimeSpan timeOut, ServerUser user)
        {
            var result = await HttpSendAsync(address, HttpMethod.Delete, HttpCompletionOption.ResponseHeadersRead, null, user, timeOut);
            return result.IsSuccessStatusCode;
        }

        /// <summary>
        /// Completes once the response headers arrive, because the wrappers pass
        /// ResponseHeadersRead. The Authorization header is set on the request message itself, and
        /// the timeout is applied only when one is supplied.
        /// </summary>
        public static async Task<HttpResponseMessage> HttpSendAsync(Uri address,
                                                                    HttpMethod httpMethod,
                                                                    HttpCompletionOption httpCompletionOption,
                                                                    StringContent stringContent,
                                                                    ServerUser user,
                                                                    TimeSpan? timeOut = null)
        {
            using (var httpClient = new HttpClient())
            {
                if (timeOut.HasValue)
                {
                    httpClient.Timeout = timeOut.Value;
                }
                try
                {
                    var httpRequestMessage = new HttpRequestMessage(httpMethod, address);
                    httpRequestMessage.Content = stringContent;
                    if (user != null)
                    {
                        httpRequestMessage.Headers.Authorization = new AuthenticationHeaderValue(RequestHeaderKeyBasicTitle, user.GetEncodedUserCredentials());
                    }
                    var httpResponseMessage = await httpClient.SendAsync(httpRequestMessage, httpCompletionOption).ConfigureAwait(false);
                    // A 401 throws NotAuthException, and each code listed below, from 1xx through
                    // 5xx, throws HttpSendErrorException with that code. Every other status,
                    // including all 2xx codes and unlisted ones such as 429, is returned to the
                    // caller unchanged.
                    switch (httpResponseMessage.StatusCode)
                    {
                        case HttpStatusCode.Unauthorized: throw new NotAuthException("Ошибка авторизации");
                        case HttpStatusCode.Continue:
                        case HttpStatusCode.SwitchingProtocols:
                        case HttpStatusCode.MultipleChoices:
                        case HttpStatusCode.MovedPermanently:
                        case HttpStatusCode.Found:
                        case HttpStatusCode.SeeOther:
                        case HttpStatusCode.NotModified:
                        case HttpStatusCode.UseProxy:
                        case HttpStatusCode.Unused:
                        case HttpStatusCode.TemporaryRedirect:
                        case HttpStatusCode.BadRequest:
                        case HttpStatusCode.PaymentRequired:
                        case HttpStatusCode.Forbidden:
                        case HttpStatusCode.NotFound:
                        case HttpStatusCode.MethodNotAllowed:
                        case HttpStatusCode.NotAcceptable:
                        case HttpStatusCode.ProxyAuthenticationRequired:
                        case HttpStatusCode.RequestTimeout:
                        case HttpStatusCode.Conflict:
                        case HttpStatusCode.Gone:
                        case HttpStatusCode.LengthRequired:
                        case HttpStatusCode.PreconditionFailed:
                        case HttpStatusCode.RequestEntityTooLarge:
                        case HttpStatusCode.RequestUriTooLong:
                        case HttpStatusCode.UnsupportedMediaType:
                        case HttpStatusCode.RequestedRangeNotSatisfiable:
                        case HttpStatusCode.ExpectationFailed:
                        case HttpStatusCode.InternalServerError:
                        case HttpStatusCode.NotImplemented:
                        case HttpStatusCode.BadGateway:
                        case HttpStatusCode.ServiceUnavailable:
                        case HttpStatusCode.GatewayTimeout:
                        case HttpStatusCode.HttpVersionNotSupported: throw new HttpSendErrorException(httpResponseMessage.StatusCode);
                        default: return httpResponseMessage;
                    }
                }
                catch (TaskCanceledException)
                {
                    // This path covers a timeout or a cancellation, but its message text differs
                    // from the one the GET helpers use.
                    throw new HttpTimeoutException("Сервер не доступен");
                }
                catch (HttpRequestException httpRequestException)
                {
                    // Transport failures such as a refused connection or a failed name lookup
                    // arrive here as HttpRequestException and are wrapped in
                    // ConnectFailureException.
                    throw new ConnectFailureException($"Ошибка соединения с сервером: {httpRequestException.Message}");
                }
            }
        }
    }
}
