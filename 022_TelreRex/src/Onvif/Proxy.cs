using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Onvif
{
    /// <summary>
    /// A client of one ONVIF service: each call of the service interface T (an operation
    /// <c>Task&lt;Response&gt; XAsync(Request)</c>) becomes an HTTP POST of a SOAP 1.2 envelope to
    /// the service path, handed to sendRequest as text; sendRequest returns the camera's whole
    /// HTTP answer. Requests carry a WS-Security UsernameToken digest dated by the camera's clock,
    /// except the operations named as anonymous.
    /// </summary>
    public class Proxy<T> : DispatchProxy
    {
        private const string WsseNamespace = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
        private const string WsuNamespace = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";
        private const string PasswordDigestType = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-username-token-profile-1.0#PasswordDigest";
        private const string Base64EncodingType = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary";

        private static readonly MethodInfo CallMethod = typeof(Proxy<T>).GetMethod(nameof(CallAsync), BindingFlags.NonPublic | BindingFlags.Instance);

        private Uri _uri;
        private NetworkCredential _account;
        private string _xAddress;
        private Func<Task<DateTime>> _getTime;
        private CancellationToken _cancellationToken;
        private Func<string, CancellationToken, Task<string>> _sendRequest;
        private Action<string> _trace;
        private HashSet<string> _anonymousOperations;

        /// <param name="anonymousOperations">Calls of the service sent without credentials, such as
        /// GetSystemDateAndTime, which a camera answers before the client knows its clock.</param>
        public static T Create(Uri uri, NetworkCredential account, string xAddress, Func<Task<DateTime>> getTime,
            CancellationToken cancellationToken, Func<string, CancellationToken, Task<string>> sendRequest,
            Action<string> trace, params Expression<Func<T, object>>[] anonymousOperations)
        {
            T service = DispatchProxy.Create<T, Proxy<T>>();
            var proxy = (Proxy<T>)(object)service;
            proxy._uri = uri;
            proxy._account = account;
            proxy._xAddress = string.IsNullOrEmpty(xAddress) ? "/" : xAddress;
            proxy._getTime = getTime;
            proxy._cancellationToken = cancellationToken;
            proxy._sendRequest = sendRequest;
            proxy._trace = trace;
            proxy._anonymousOperations = new HashSet<string>(anonymousOperations.Select(GetMethodName));
            return service;
        }

        private static string GetMethodName(Expression<Func<T, object>> operation)
        {
            Expression body = operation.Body is UnaryExpression unary ? unary.Operand : operation.Body;
            return ((MethodCallExpression)body).Method.Name;
        }

        protected override object Invoke(MethodInfo targetMethod, object[] args)
        {
            Type responseType = targetMethod.ReturnType.GetGenericArguments().Single();
            return CallMethod.MakeGenericMethod(responseType).Invoke(this, new object[] { targetMethod, args[0] });
        }

        private async Task<TResponse> CallAsync<TResponse>(MethodInfo operation, object request)
        {
            Type requestType = operation.GetParameters()[0].ParameterType;
            request ??= Activator.CreateInstance(requestType);
            string action = operation.GetCustomAttribute<OperationContractAttribute>()?.Action;

            XElement header = null;
            if (_account != null && !string.IsNullOrEmpty(_account.UserName) && !_anonymousOperations.Contains(operation.Name))
            {
                header = BuildSecurityHeader(_account, await _getTime().ConfigureAwait(false));
            }

            string envelope = SoapSerializator.BuildEnvelope(header, request, requestType);
            string httpRequest = BuildHttpRequest(action, envelope);
            _trace?.Invoke(httpRequest);
            _cancellationToken.ThrowIfCancellationRequested();
            string answer = await _sendRequest(httpRequest, _cancellationToken).ConfigureAwait(false);
            _trace?.Invoke(answer);
            return ReadAnswer<TResponse>(answer);
        }

        private string BuildHttpRequest(string action, string envelope)
        {
            int length = Encoding.UTF8.GetByteCount(envelope);
            var builder = new StringBuilder();
            builder.Append("POST ").Append(_xAddress).Append(" HTTP/1.1\r\n");
            builder.Append("Host: ").Append(_uri.Host).Append(':').Append(_uri.Port).Append("\r\n");
            builder.Append("Content-Type: application/soap+xml; charset=utf-8; action=\"").Append(action).Append("\"\r\n");
            builder.Append("Content-Length: ").Append(length).Append("\r\n");
            builder.Append("Connection: close\r\n\r\n");
            builder.Append(envelope);
            return builder.ToString();
        }

        /// <summary>
        /// Password digest of the UsernameToken profile: Base64(SHA1(nonce + created + password)).
        /// </summary>
        internal static XElement BuildSecurityHeader(NetworkCredential account, DateTime created)
        {
            byte[] nonce = RandomNumberGenerator.GetBytes(16);
            string createdText = created.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", System.Globalization.CultureInfo.InvariantCulture);
            byte[] createdBytes = Encoding.UTF8.GetBytes(createdText);
            byte[] password = Encoding.UTF8.GetBytes(account.Password ?? string.Empty);
            byte[] digest = SHA1.HashData(nonce.Concat(createdBytes).Concat(password).ToArray());

            XNamespace wsse = WsseNamespace;
            XNamespace wsu = WsuNamespace;
            return new XElement(wsse + "Security",
                new XAttribute(XName.Get("mustUnderstand", SoapSerializator.SoapNamespace), "1"),
                new XElement(wsse + "UsernameToken",
                    new XElement(wsse + "Username", account.UserName),
                    new XElement(wsse + "Password", new XAttribute("Type", PasswordDigestType), Convert.ToBase64String(digest)),
                    new XElement(wsse + "Nonce", new XAttribute("EncodingType", Base64EncodingType), Convert.ToBase64String(nonce)),
                    new XElement(wsu + "Created", createdText)));
        }

        /// <summary>
        /// Splits the HTTP answer into status and body. 401 is a refused login; a SOAP fault is
        /// raised by its code whatever the status; any other status than 200 is an HTTP error.
        /// </summary>
        internal static TResponse ReadAnswer<TResponse>(string answer)
        {
            if (string.IsNullOrEmpty(answer))
            {
                throw new EmptySoapResponseException(answer);
            }

            string statusLine;
            using (var reader = new StringReader(answer))
            {
                statusLine = reader.ReadLine() ?? string.Empty;
            }

            string[] status = statusLine.Split(new[] { ' ' }, 3);
            if (status.Length < 2 || !status[0].StartsWith("HTTP/", StringComparison.Ordinal) || !int.TryParse(status[1], out int code))
            {
                throw new OnvifCameraProtocolException("Invalid status line: '" + statusLine + "'");
            }

            if (code == 401)
            {
                throw new OnvifAuthorizeException();
            }

            int bodyStart = answer.IndexOf("\r\n\r\n", StringComparison.Ordinal);
            string body = bodyStart < 0 ? string.Empty : answer.Substring(bodyStart + 4);
            if (code != 200)
            {
                XElement fault = body.Length > 0 ? TryGetContent(body) : null;
                if (fault != null && fault.Name == XName.Get("Fault", SoapSerializator.SoapNamespace))
                {
                    throw SoapSerializator.ToException(fault);
                }

                throw new OnvifCameraHttpStatusException(code, status.Length > 2 ? status[2] : string.Empty);
            }

            return SoapSerializator.DeserializeOnvifDataResponse<TResponse>(body);
        }

        private static XElement TryGetContent(string body)
        {
            try
            {
                return SoapSerializator.GetBodyContent(body);
            }
            catch (OnvifCameraException)
            {
                return null;
            }
        }
    }
}
