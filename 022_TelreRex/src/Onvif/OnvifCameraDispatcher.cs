/*
 * Connects to an ONVIF camera channel: it keeps the device address and credentials current with
 * the channel's settings, and builds typed service proxies that send their requests through a
 * shared OnvifInteraction. Each proxy gets a clock delegate, GetCameraTimeAsync. That method asks
 * the camera for its system time once, then caches it with a local timestamp and advances it by
 * local elapsed time on later calls. Channel property changes rebuild the URI or credential
 * fields, which SendRequest and later sessions read. Dispose detaches the change handler and
 * disposes the interaction.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Onvif;
using Onvif.Services;
using DateTime = System.DateTime;

namespace TelreRex.Onvif
{
    /// <summary>
    /// Класс для реализации подключения по ONVIF-протоколу.
    /// </summary>
    public class OnvifCameraDispatcher : IDisposable
    {
        /// <summary>
        /// Канал видеокамеры.
        /// </summary>
        private readonly TelreRexChannel _camera;

        /// <summary>
        /// Вывод информации обработки запроса.
        /// </summary>
        private readonly Action<string> _trace;

        /// <summary>
        /// Сценарии ONVIF-запросов.
        /// </summary>
        private readonly OnvifInteraction _interaction;

        /// <summary>
        /// Учетная запись доступа.
        /// </summary>
        private NetworkCredential _account;

        /// <summary>
        /// Адрес сервиса устройства.
        /// </summary>
        private Uri _uri;

        /// <summary>
        /// Последнее полученное время камеры.
        /// </summary>
        private DateTime _cameraTime;

        /// <summary>
        /// Момент получения времени камеры.
        /// </summary>
        private DateTime replyTimeStamp;

        /// <summary>
        /// Количество секунд ожидания ответа.
        /// </summary>
        private const int Timeout = 12;

        /// <summary>
        /// Путь к сервису устройства.
        /// </summary>
        internal const string XAddr = "/onvif/device_service";

        /// <summary>
        /// Время ожидания запроса времени камеры в миллисекундах.
        /// </summary>
        internal const int DefaultTimeout = 8000;

        /// <summary>
        /// Адрес камеры.
        /// </summary>
        internal string Address { get; private set; }

        /// <summary>
        /// Builds the URI and credentials from the channel before subscribing, so both are set
        /// before any change notification can arrive. Later changes keep them in step until
        /// Dispose.
        /// </summary>
        public OnvifCameraDispatcher([NotNull] TelreRexChannel camera, Action<string> trace)
        {
            _camera = camera ?? throw new ArgumentNullException("camera");
            _trace = trace;
            UpdateUri();
            UpdateAccount();
            _interaction = new OnvifInteraction(camera, Timeout);
            _camera.PropertyChanged += Camera_PropertyChanged;
        }

        /// <summary>
        /// Uses the given URI and account as they are and does not subscribe to PropertyChanged, so
        /// later channel changes do not alter them. Address is never assigned here and keeps its
        /// default.
        /// </summary>
        public OnvifCameraDispatcher([NotNull] TelreRexChannel camera, Uri uri, NetworkCredential account, Action<string> trace)
        {
            _camera = camera ?? throw new ArgumentNullException("camera");
            _interaction = new OnvifInteraction(camera, Timeout);
            _uri = uri;
            _account = account;
            _trace = trace;
        }

        public void Dispose()
        {
            _camera.PropertyChanged -= Camera_PropertyChanged;
            _interaction.Dispose();
        }

        /// <summary>
        /// Создать сессию для ONVIF-сервиса.
        /// </summary>
        public T CreateSession<T>(string xAddress, CancellationToken cancellationToken)
        {
            // Device sessions go through CreateDeviceSession, which also hands the proxy a
            // GetSystemDateAndTimeAsync delegate. Other service types get none.
            if (typeof(T) == typeof(Device))
            {
                return (T)(object)CreateDeviceSession(xAddress, cancellationToken);
            }

            // The current _uri and _account values are passed when the session is created. Each
            // request still goes through SendRequest, which reads _uri at send time.
            return Proxy<T>.Create(_uri, _account, xAddress, GetCameraTimeAsync, cancellationToken, SendRequest, _trace);
        }

        /// <summary>
        /// Создать сессию сервиса устройства.
        /// </summary>
        private Device CreateDeviceSession(string xAddress, CancellationToken cancellationToken)
        {
            return Proxy<Device>.Create(_uri, _account, xAddress, GetCameraTimeAsync, cancellationToken, SendRequest, _trace,
                                        device => device.GetSystemDateAndTimeAsync(null));
        }

        /// <summary>
        /// Отправить запрос камере.
        /// </summary>
        private Task<string> SendRequest(string request, CancellationToken cancellationToken)
        {
            // The request text is encoded as UTF-8 and sent on this channel's ID. The interaction
            // waits up to the 12-second Timeout given in the constructor.
            return _interaction.SendAsync(_uri, _camera.ChannelID, Encoding.UTF8.GetBytes(request), cancellationToken);
        }

        /// <summary>
        /// Получить текущее время камеры.
        /// </summary>
        private async Task<DateTime> GetCameraTimeAsync()
        {
            // Once a camera time is cached, no request is made. For example, if the camera
            // reported 10:00:00 and 30 seconds of local time have passed, 10:00:30 is returned.
            if (_cameraTime != DateTime.MinValue)
            {
                var elapsed = DateTime.Now - replyTimeStamp;
                return _cameraTime.Add(elapsed);
            }

            // The 8000 ms limit covers both the first attempt and the retry below.
            using (var cancellationTokenSource = new CancellationTokenSource(DefaultTimeout))
            {
                GetSystemDateAndTimeResponse response;
                try
                {
                    // GetCurrentSystemTime is given as the proxy's clock in place of this method,
                    // so fetching the camera time never depends on itself.
                    response = await Proxy<Device>.Create(_uri, _account, XAddr, GetCurrentSystemTime, cancellationTokenSource.Token, SendRequest, _trace,
                                                          device => device.GetSystemDateAndTimeAsync(null))
                                                  .GetSystemDateAndTimeAsync(new GetSystemDateAndTimeRequest())
                                                  .ConfigureAwait(false);
                }
                catch (OnvifAuthorizeException)
                {
                    // After OnvifAuthorizeException, the request is repeated on a proxy built
                    // without the device delegate, under the same token and therefore the same
                    // remaining time.
                    response = await Proxy<Device>.Create(_uri, _account, XAddr, GetCurrentSystemTime, cancellationTokenSource.Token, SendRequest, _trace)
                                                  .GetSystemDateAndTimeAsync(new GetSystemDateAndTimeRequest())
                                                  .ConfigureAwait(false);
                }

                try
                {
                    // The timestamp is taken before parsing. Elapsed time is measured from when
                    // the reply was received.
                    replyTimeStamp = DateTime.Now;
                    // Missing fields in the response or invalid date parts throw here and are
                    // rethrown as OnvifCameraProtocolException. In that case _cameraTime stays
                    // MinValue, so the next call requests the time again.
                    _cameraTime = ToDateTime(response.SystemDateAndTime.UTCDateTime);
                    return _cameraTime;
                }
                catch (Exception ex)
                {
                    throw new OnvifCameraProtocolException("SystemDateAndTime parse error", ex);
                }
            }
        }

        /// <summary>
        /// Получить текущее системное время.
        /// </summary>
        private static Task<DateTime> GetCurrentSystemTime()
        {
            return Task.FromResult(DateTime.Now);
        }

        /// <summary>
        /// Преобразовать время ONVIF в системное.
        /// </summary>
        private static DateTime ToDateTime(global::Onvif.Services.DateTime dateTime)
        {
            var date = dateTime.Date;
            var time = dateTime.Time;
            // Only whole seconds are kept. The UTC value from the camera is built with
            // DateTimeKind.Unspecified.
            return new DateTime(date.Year, date.Month, date.Day, time.Hour, time.Minute, time.Second);
        }

        /// <summary>
        /// Обработка изменения параметров камеры.
        /// </summary>
        private void Camera_PropertyChanged(object o, PropertyChangedEventArgs args)
        {
            // A credential change only rebuilds the account and returns without touching the URI.
            if (args.PropertyName == "UserName" || args.PropertyName == "Password")
            {
                UpdateAccount();
                return;
            }

            if (args.PropertyName == "IPAddress" || args.PropertyName == "PortOnvif")
            {
                UpdateUri();
            }
        }

        /// <summary>
        /// Обновить адрес подключения.
        /// </summary>
        private void UpdateUri()
        {
            // UriBuilder defaults to the http scheme with an empty path. Service paths such as
            // XAddr are passed separately when a proxy is created.
            var uriBuilder = new UriBuilder
                              {
                                  Host = _camera.IPAddress,
                                  Port = _camera.PortOnvif
                              };

            _uri = uriBuilder.Uri;
            Address = _camera.IPAddress;
        }

        /// <summary>
        /// Обновить параметры аутентификации.
        /// </summary>
        private void UpdateAccount()
        {
            // A new NetworkCredential object is assigned rather than the existing one being
            // modified.
            _account = new NetworkCredential
                           {
                               UserName = _camera.UserName,
                               Password = _camera.Password
                           };
        }
    }
}
