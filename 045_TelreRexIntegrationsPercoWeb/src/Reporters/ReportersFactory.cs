/*
 * Builds reporter objects that turn events from synchronization, verification, configuration
 * checks and a WebSocket channel into log entries and error records. A caller asks Create for a
 * reporter interface plus a context type. Create makes a fresh ErrorsContainer and a logger named
 * after the context type, looks the interface up in a static table of constructor delegates, and
 * returns the reporter paired with that container. Each nested reporter class implements a group
 * of narrow reporter interfaces and maps every call to a formatted message passed to
 * ReporterBase's Add or Log. Only interface types listed in the table can be requested.
 */
using Microsoft.Extensions.Logging;
using TelreRex.Integrations.PercoWeb.Interfaces;
using TelreRex.Integrations.PercoWeb.Interfaces.Reporters;
using System;
using System.Collections.Generic;

namespace TelreRex.Integrations.PercoWeb.Reporters;

/// <summary>
/// Keeps no per-call state besides the logger factory, so one instance can serve repeated Create
/// calls, and each call gets its own errors container.
/// </summary>
public class ReportersFactory : IReportersFactory
{
    /// <summary>
    /// Create asks this factory for a logger whose category is the TContext type argument.
    /// </summary>
    private readonly ILoggerFactory _loggerFactory;

    public ReportersFactory(ILoggerFactory loggerFactory)
    {
        _loggerFactory = loggerFactory;
    }


    /// <summary>
    /// Keys are the exact interface types callers pass as TReporter. A request for any other type
    /// fails the lookup, even one a reporter class implements, such as ISearchBindingReporter.
    /// Every entry passes null as the log scope. There are seven entries.
    /// IPercoWebServerConnectionReporter resolves to the dedicated connection reporter, not to the
    /// other classes that also implement it.
    /// </summary>
    private static readonly IReadOnlyDictionary<Type, Delegate> ReporterFactories = new Dictionary<Type, Delegate>
    {
        [typeof(ISynchronizeReporter)] = CreateReporterFactory<ISynchronizeReporter>((logger, errorsCollector) =>
            new SynchronizationReporter(logger, errorsCollector, null)),
        [typeof(IVerifyPersonReporter)] = CreateReporterFactory<IVerifyPersonReporter>((logger, errorsCollector) =>
            new VerifyPersonReporter(logger, errorsCollector, null)),
        [typeof(IVerifyCarReporter)] = CreateReporterFactory<IVerifyCarReporter>((logger, errorsCollector) =>
            new VerifyCarReporter(logger, errorsCollector, null)),
        [typeof(IVerifyMixReporter)] = CreateReporterFactory<IVerifyMixReporter>((logger, errorsCollector) =>
            new VerifyMixReporter(logger, errorsCollector, null)),
        [typeof(IPercoWebServerConnectionReporter)] = CreateReporterFactory<IPercoWebServerConnectionReporter>((logger, errorsCollector) =>
            new PercoWebServerConnectionReporter(logger, errorsCollector, null)),
        [typeof(IVerifyPairConfigurationReporter)] = CreateReporterFactory<IVerifyPairConfigurationReporter>((logger, errorsCollector) =>
            new VerifyPairConfigurationReporter(logger, errorsCollector, null)),
        [typeof(IPercoWebSocketReporter)] = CreateReporterFactory<IPercoWebSocketReporter>((logger, errorsCollector) =>
            new PercoWebSocketReporter(logger, errorsCollector, null)),
    };


    /// <summary>
    /// Returns its argument unchanged. It gives each lambda in the table the delegate type
    /// Func&lt;ILogger, IErrorsCollector, TReporter&gt;, because an untyped lambda cannot be stored
    /// as a bare Delegate, and the type test in CreateReporter expects that delegate shape.
    /// </summary>
    private static Func<ILogger, IErrorsCollector, TReporter> CreateReporterFactory<TReporter>(
            Func<ILogger, IErrorsCollector, TReporter> factory)
        where TReporter : class => factory;

    /// <summary>
    /// Finds the constructor delegate for TReporter and invokes it with the given logger and
    /// collector, so every call yields a new reporter instance.
    /// </summary>
    private static TReporter CreateReporter<TReporter>(ILogger logger, IErrorsCollector errorsCollector)
        where TReporter : class
    {
        var reporterType = typeof(TReporter);

        // Both conditions must hold: the key exists, and the stored delegate can be used as a Func
        // returning TReporter. For example, TReporter = IVerifyCarReporter finds its entry and
        // yields a VerifyCarReporter.
        if (ReporterFactories.TryGetValue(reporterType, out var reporterFactory)
            && reporterFactory is Func<ILogger, IErrorsCollector, TReporter> typedReporterFactory)
        {
            return typedReporterFactory(logger, errorsCollector);
        }

        // Reached when TReporter has no entry or its delegate does not match; the message uses the
        // type's short Name, without namespace.
        throw new NotSupportedException($"Репортер типа {reporterType.Name} не зарегистрирован.");
    }

    /// <summary>
    /// TContext only selects the logger category and has no constraint. The new ErrorsContainer is
    /// handed to the reporter as its IErrorsCollector and is also placed in the returned
    /// ReporterContext, so the caller holds the same container instance the reporter was given.
    /// </summary>
    public ReporterContext<TReporter> Create<TReporter, TContext>()
        where TReporter : class
    {
        var errorsContainer = new ErrorsContainer();
        var reporter = CreateReporter<TReporter>(_loggerFactory.CreateLogger<TContext>(), errorsContainer);
        return new ReporterContext<TReporter>(reporter, errorsContainer);
    }


    /// <summary>
    /// Reporter for plain PercoWeb server access, covering connection failures, unauthorized
    /// responses, request errors and unexpected exceptions, all recorded at Error level.
    /// </summary>
    class PercoWebServerConnectionReporter : ReporterBase,
        IPercoWebServerConnectionReporter, IUnknowExceptionReporter
    {
        public PercoWebServerConnectionReporter(ILogger logger, IErrorsCollector errorsCollector, IDisposable logScope)
            : base(logger, errorsCollector, logScope)
        {
        }

        /// <summary>
        /// The message is the fixed resource text, and the exception goes to Add as a separate
        /// argument.
        /// </summary>
        public void UnknowException(Exception exception) =>
            Add(Resources.UnknowErrorUserFriendlyDescription, exception, LogLevel.Error);

        public void PercoWebServerConnectionError(Uri uri) =>
            Add(string.Format(Resources.PercoWebServerConnectionError, uri), LogLevel.Error);

        /// <summary>
        /// The error text is passed through unformatted, exactly as the caller supplies it.
        /// </summary>
        public void PercoWebServerRequestError(string error) =>
            Add(error, LogLevel.Error);

        public void PercoWebServerUnauthorized(Uri uri) =>
            Add(string.Format(Resources.PercoWebServerUnauthorized, uri), LogLevel.Error);
    }

    /// <summary>
    /// Reporter for a synchronization run, covering analytics server access, PercoWeb access,
    /// person photo checks, car number validation and name validation, all at Error level.
    /// </summary>
    class SynchronizationReporter : ReporterBase, ISynchronizeReporter, ICreateSynchronizerReporter, IAnalyticsServerConnectionReporter, IUnknowExceptionReporter, IAnalyticsServerSendRequestReporter, IPercoWebServerConnectionReporter, ISynchronizePersonReporter, IAddPersonReporter, IValidateCarsReporter
    {
        public SynchronizationReporter(ILogger logger, IErrorsCollector errorsCollector, IDisposable logScope)
            : base(logger, errorsCollector, logScope)
        {
        }

        public void UnknowException(Exception exception) =>
            Add(Resources.UnknowErrorUserFriendlyDescription, exception, LogLevel.Error);

        /// <summary>
        /// number and name fill placeholders {0} and {1} of the resource text, in that order; the
        /// Cyrillic-symbols check below uses the same order.
        /// </summary>
        public void CarNumberContainsWrongCountry(string number, string name) =>
            Add(string.Format(Resources.CarNumberContainsWrongCountry, number, name), LogLevel.Error);


        public void CarNumberContainsCyrillicSymbols(string number, string name) =>
            Add(string.Format(Resources.CarNumberContainsCyrillicSymbols, number, name), LogLevel.Error);

        public void InvalidFio(string name) =>
            Add(string.Format(Resources.InvalidFio, name), LogLevel.Error);

        /// <summary>
        /// Arguments are supplied as login, then uri, so in the resource text {0} is the login and
        /// {1} the address. Forbidden below uses the same order.
        /// </summary>
        public void AnalyticsServerUserUnauthorized(Uri uri, string login) =>
            Add(string.Format(Resources.AnalyticsServerUserUnauthorized, login, uri), LogLevel.Error);

        public void PercoWebServerConnectionError(Uri uri) =>
            Add(string.Format(Resources.PercoWebServerConnectionError, uri), LogLevel.Error);

        public void PercoWebServerRequestError(string error) =>
            Add(error, LogLevel.Error);

        public void AnalyticsServerConnectionError(Uri uri) =>
         Add(string.Format(Resources.AnalyticsServerConnectionError, uri), LogLevel.Error);

        public void AnalyticsServersIsRequired() =>
            Add(Resources.AnalyticsServersIsRequired, LogLevel.Error);

        /// <summary>
        /// Both overloads produce one shared message; the second also hands the exception to Add.
        /// </summary>
        public void AnalyticsServerRequestError() =>
            Add(Resources.AnalyticsServerSendRequestError, LogLevel.Error);

        public void AnalyticsServerRequestError(Exception exception) =>
            Add(Resources.AnalyticsServerSendRequestError, exception, LogLevel.Error);

        //ISynchronizePersonReporter
        public void PhotoIsRequired(string name) => 
            Add(string.Format(Resources.PhotoIsRequired, name.TrimEnd()), LogLevel.Error);

        /// <summary>
        /// The name is passed untrimmed, unlike PhotoIsRequired above, which calls TrimEnd on it
        /// and so needs a non-null name.
        /// </summary>
        public void ThereAreManyFacesInPhoto(string name) =>
            Add(string.Format(Resources.ThereAreManyFacesInPhoto, name), LogLevel.Error);

        public void Forbidden(Uri uri, string login) =>
            Add(string.Format(Resources.AnalyticsServerUserForbidden, login, uri), LogLevel.Error);

        public void PercoWebServerUnauthorized(Uri uri) =>
            Add(string.Format(Resources.PercoWebServerUnauthorized, uri), LogLevel.Error);
    }

    /// <summary>
    /// Reporter for person verification at access points, covering missing point bindings, wait
    /// timeouts, and analytics and PercoWeb connection failures.
    /// </summary>
    class VerifyPersonReporter : ReporterBase, IVerifyPersonReporter, ISearchBindingReporter, IWaitUntilReporter, IAnalyticsServerConnectionReporter, IUnknowExceptionReporter, IPercoWebServerConnectionReporter
    {
        public VerifyPersonReporter(ILogger logger, IErrorsCollector errorsCollector, IDisposable logScope)
            : base(logger, errorsCollector, logScope)
        {
        }

        /// <summary>
        /// The numeric pointId is formatted into the resource placeholder as given.
        /// </summary>
        public void BindingNotFound(uint pointId) =>
            Add(string.Format(Resources.BindingNotFound, pointId), LogLevel.Error);

        public void UnknowException(Exception exception) =>
            Add(Resources.UnknowErrorUserFriendlyDescription, exception, LogLevel.Error);


        // IAnalyticsServerConnectionReporter
        public void AnalyticsServerUserUnauthorized(Uri uri, string login) =>
            Add(string.Format(Resources.AnalyticsServerUserUnauthorized, login, uri), LogLevel.Error);
        public void AnalyticsServerConnectionError(Uri uri) =>
            Add(string.Format(Resources.AnalyticsServerConnectionError, uri), LogLevel.Error);


        // IWaitUntilReporter
        public void Timeout() =>
            Add(Resources.VerifyPersonTimeout, LogLevel.Error);

        public void PercoWebServerConnectionError(Uri uri) =>
            Add(string.Format(Resources.PercoWebServerConnectionError, uri), LogLevel.Error);

        public void PercoWebServerRequestError(string error) =>
            Add(error, LogLevel.Error);

        public void PercoWebServerUnauthorized(Uri uri) =>
            Add(string.Format(Resources.PercoWebServerUnauthorized, uri), LogLevel.Error);
    }

    /// <summary>
    /// Mirrors VerifyPersonReporter member for member. The only difference is that its Timeout uses
    /// the car timeout resource text.
    /// </summary>
    class VerifyCarReporter : ReporterBase, IVerifyCarReporter, ISearchBindingReporter, IWaitUntilReporter, IAnalyticsServerConnectionReporter, IUnknowExceptionReporter, IPercoWebServerConnectionReporter
    {
        public VerifyCarReporter(ILogger logger, IErrorsCollector errorsCollector, IDisposable logScope)
            : base(logger, errorsCollector, logScope)
        {
        }

        public void BindingNotFound(uint pointId) =>
            Add(string.Format(Resources.BindingNotFound, pointId), LogLevel.Error);

        public void UnknowException(Exception exception) =>
            Add(Resources.UnknowErrorUserFriendlyDescription, exception, LogLevel.Error);


        // IAnalyticsServerConnectionReporter
        public void AnalyticsServerUserUnauthorized(Uri uri, string login) =>
            Add(string.Format(Resources.AnalyticsServerUserUnauthorized, login, uri), LogLevel.Error);
        public void AnalyticsServerConnectionError(Uri uri) =>
            Add(string.Format(Resources.AnalyticsServerConnectionError, uri), LogLevel.Error);


        // IWaitUntilReporter
        public void Timeout() =>
            Add(Resources.VerifyCarTimeout, LogLevel.Error);

        public void PercoWebServerConnectionError(Uri uri) =>
            Add(string.Format(Resources.PercoWebServerConnectionError, uri), LogLevel.Error);

        public void PercoWebServerRequestError(string error) =>
            Add(error, LogLevel.Error);

        public void PercoWebServerUnauthorized(Uri uri) =>
            Add(string.Format(Resources.PercoWebServerUnauthorized, uri), LogLevel.Error);
    }

    /// <summary>
    /// Gets every member from VerifyPersonReporter, and those inherited methods also satisfy
    /// IVerifyCarReporter. A timeout reported through either interface therefore uses the person
    /// timeout text. The constructor parameter named disposable is the log scope passed on to the
    /// base.
    /// </summary>
    class VerifyMixReporter : VerifyPersonReporter, IVerifyMixReporter, IVerifyCarReporter
    {
        public VerifyMixReporter(ILogger logger, IErrorsCollector errorsCollector, IDisposable disposable)
            : base(logger, errorsCollector, disposable)
        {
        }
    }

    /// <summary>
    /// Reporter for checking a configuration that pairs PercoWeb access points with analytics
    /// server channels. It covers a missing server, a missing or unverified channel and a missing
    /// verify point, plus connection, authorization and request failures.
    /// </summary>
    class VerifyPairConfigurationReporter :
        ReporterBase,
        IVerifyPairConfigurationReporter, IVerifyAnalyticsChannelReporter, IGetAnalyticsServerChannelsReporter, ISearchAnalyticsServerReporter,
        IAnalyticsServerConnectionReporter, IUnknowExceptionReporter, IAnalyticsServerSendRequestReporter, IPercoWebServerConnectionReporter
    {
        public VerifyPairConfigurationReporter(ILogger logger, IErrorsCollector errorsCollector, IDisposable logScope)
            : base(logger, errorsCollector, logScope)
        {
        }

        /// <summary>
        /// The message carries the plain host string, not a Uri.
        /// </summary>
        public void AnalyticsServerNotFound(string host) =>
            Add(string.Format(Resources.AnalyticsServerNotFound, host), LogLevel.Error);

        public void UnknowException(Exception exception) =>
            Add(Resources.UnknowErrorUserFriendlyDescription, exception, LogLevel.Error);



        public void AnalyticsServerUserUnauthorized(Uri uri, string login) =>
         Add(string.Format(Resources.AnalyticsServerUserUnauthorized, login, uri), LogLevel.Error);

        public void AnalyticsServerConnectionError(Uri uri) =>
            Add(string.Format(Resources.AnalyticsServerConnectionError, uri), LogLevel.Error);


        public void AnalyticsServerRequestError() =>
            Add(Resources.AnalyticsServerSendRequestError, LogLevel.Error);

        public void AnalyticsServerRequestError(Exception exception) =>
            Add(Resources.AnalyticsServerSendRequestError, exception, LogLevel.Error);

        public void Forbidden(Uri uri, string login) =>
            Add(string.Format(Resources.AnalyticsServerUserForbidden, login, uri), LogLevel.Error);

        /// <summary>
        /// channelIndex fills the resource placeholder; AnalyticsChannelNotVerified takes the same
        /// kind of index for a different text.
        /// </summary>
        public void ChannelNotFound(uint channelIndex) =>
            Add(string.Format(Resources.ChannelNotFound, channelIndex), LogLevel.Error);

        public void PercoWebServerConnectionError(Uri uri) =>
            Add(string.Format(Resources.PercoWebServerConnectionError, uri), LogLevel.Error);

        public void PercoWebServerRequestError(string error) =>
            Add(error, LogLevel.Error);

        public void AnalyticsChannelNotVerified(uint channelIndex) =>
            Add(string.Format(Resources.AnalyticsChannelNotVerified, channelIndex), LogLevel.Error);

        public void VerifyPointNotFound(uint pointId) =>
            Add(string.Format(Resources.VerifyPointNotFound, pointId), LogLevel.Error);

        public void PercoWebServerUnauthorized(Uri uri) =>
            Add(string.Format(Resources.PercoWebServerUnauthorized, uri), LogLevel.Error);
    }

    /// <summary>
    /// Reporter for the WebSocket verification channel. Routine events go through Log at
    /// Information or Warning level: connect, close, subscription setup, skipped points, incoming
    /// requests and sent confirmations. Socket errors, requests for unknown points and server
    /// failures go through Add at Error level. Messages for the WebSocket events are built inline
    /// instead of from resources.
    /// </summary>
    class PercoWebSocketReporter : ReporterBase, IPercoWebSocketReporter, IPercoWebServerConnectionReporter, IUnknowExceptionReporter
    {
        public PercoWebSocketReporter(ILogger logger, IErrorsCollector errorsCollector, IDisposable logScope)
            : base(logger, errorsCollector, logScope)
        {
        }

        public void WebSocketConnected(Uri uri) =>
            Log($"WebSocket подключен к {uri}", LogLevel.Information);

        /// <summary>
        /// A null reason is shown as &lt;no reason&gt;; an empty string is kept as is.
        /// </summary>
        public void WebSocketClosed(string reason) =>
            Log($"WebSocket закрыт: {reason ?? "<no reason>"}", LogLevel.Warning);

        public void WebSocketError(string error) =>
            Add($"Ошибка WebSocket: {error}", LogLevel.Error);

        /// <summary>
        /// Both counts are printed as given, with no check for zero.
        /// </summary>
        public void SubscriptionSetupCompleted(int templatesCount, int pointsCount) =>
            Log($"Подписка на верификацию настроена: шаблонов {templatesCount}, точек {pointsCount}", LogLevel.Information);

        public void SubscriptionSkipped(uint pointId, string reason) =>
            Log($"Точка {pointId} пропущена: {reason}", LogLevel.Information);

        /// <summary>
        /// text is printed as the request type label beside the point and user ids.
        /// </summary>
        public void VerifyRequestReceived(uint pointId, uint userId, string text) =>
            Log($"Получен запрос верификации: точка={pointId}, пользователь={userId}, тип={text}", LogLevel.Information);

        /// <summary>
        /// allow is printed as ALLOW or DENY, and elapsedSeconds with two decimals in the current
        /// culture, so 1.237 appears as 1.24 followed by s.
        /// </summary>
        public void VerifyConfirmSent(uint pointId, uint userId, bool allow, double elapsedSeconds) =>
            Log($"Отправлен verify_confirm: точка={pointId}, пользователь={userId}, " +
                $"решение={(allow ? "ALLOW" : "DENY")}, время={elapsedSeconds:F2}s", LogLevel.Information);

        /// <summary>
        /// Unlike the other request events, which only log, this one is recorded through Add at
        /// Error level.
        /// </summary>
        public void VerifyRequestUnknownPoint(uint pointId, uint userId) =>
            Add($"Получен запрос для непросмотренной точки {pointId} (пользователь {userId})", LogLevel.Error);

        // ── IPercoWebServerConnectionReporter ──
        public void PercoWebServerConnectionError(Uri uri) =>
            Add(string.Format(Resources.PercoWebServerConnectionError, uri), LogLevel.Error);

        public void PercoWebServerRequestError(string error) =>
            Add(error, LogLevel.Error);

        public void PercoWebServerUnauthorized(Uri uri) =>
            Add(string.Format(Resources.PercoWebServerUnauthorized, uri), LogLevel.Error);

        // ── IUnknowExceptionReporter ──
        public void UnknowException(Exception exception) =>
            Add(Resources.UnknowErrorUserFriendlyDescription, exception, LogLevel.Error);
    }
}
