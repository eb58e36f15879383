/*
 * Builds, for a controller of type T, reporter objects that turn named failures into an error
 * message, an HTTP status code and a log level. Create makes a logger under T's category and opens
 * a logging scope filled from the HTTP context captured at construction. It then makes a fresh
 * ErrorsContainer, looks up the requested interface type in a static table of constructor
 * delegates, and invokes the delegate with those three objects. Each nested reporter class formats
 * a resource text, picks a status code and passes both to the Add methods it inherits from
 * ReporterBase, always with LogLevel.Error. The reporter and its container are returned together,
 * so the caller can act on whatever the reporter recorded.
 */
using Microsoft.AspNetCore.Mvc;
using TelreRex.Integrations.PercoWeb.Interfaces;
using TelreRex.Integrations.PercoWeb.Interfaces.Reporters;
using TelreRex.Integrations.PercoWeb.Models;
using TelreRex.Utils;

namespace TelreRex.Integrations.PercoWeb.Reporters
{
    /// <summary>
    /// Фабрика репортеров веб-клиента
    /// </summary>
    /// <typeparam name="T">Контроллер</typeparam>
    public class WebApiReportersFactory<T>(
        ILoggerFactory loggerFactory,
        IHttpContextAccessor httpContextAccessor) : IWebApiReportersFactory<T> where T : ControllerBase
    {
        /// <summary>
        /// Read once when the factory is built, not on each Create call, so every reporter made by
        /// this instance describes the same request. If the accessor has no current context the
        /// field is null, and the scope values fall back as described in BeginWebRequestScope.
        /// </summary>
        private readonly HttpContext? _httpContext = httpContextAccessor.HttpContext;

        private readonly ILoggerFactory _loggerFactory = loggerFactory;

        /// <summary>
        /// Builds key-value data for a logging scope from the request and starts that scope on the
        /// given logger; the caller owns the returned handle. The optional append callback runs
        /// after the five standard keys are set, so it can add keys or overwrite them before the
        /// scope begins; Create passes none.
        /// </summary>
        private static IDisposable? BeginWebRequestScope(ILogger logger, HttpContext? httpContext, Action<Dictionary<string, object?>>? append = null)
        {
            var scopeData = new Dictionary<string, object?>
            {
                ["RequestMethod"] = httpContext?.Request.Method,
                ["RequestPath"] = httpContext?.Request.Path,
                ["User"] = httpContext?.User.Identity?.Name ?? string.Empty,
                ["UserAddress"] = $"{httpContext?.Connection.RemoteIpAddress}:{httpContext?.Connection.RemotePort}",
                ["TraceIdentifier"] = httpContext?.TraceIdentifier
            };

            append?.Invoke(scopeData);

            // BeginScope may return null, which is why the result type is nullable; the handle is
            // returned rather than disposed here.
            return logger.BeginScope(scopeData);
        }

        /// <summary>
        /// Returns its argument unchanged. Its use is to give each lambda in ReporterFactories an
        /// explicit Func type whose last type argument is the reporter type, so the stored Delegate
        /// can later be matched by the type pattern in CreateReporter.
        /// </summary>
        private static Func<ILogger, IErrorsCollector, IDisposable?, TWebApiReporter> CreateReporterFactory<TWebApiReporter>(Func<ILogger, IErrorsCollector, IDisposable?, TWebApiReporter> factory) where TWebApiReporter : class
        {
            return factory;
        }

        /// <summary>
        /// Looks up the constructor delegate registered for exactly TWebApiReporter and invokes it
        /// with the logger, collector and scope it is given, returning the new reporter.
        /// </summary>
        private static TWebApiReporter CreateReporter<TWebApiReporter>(ILogger logger, IErrorsCollector errorsCollector, IDisposable? logScope) where TWebApiReporter : class
        {
            var reporterType = typeof(TWebApiReporter);

            // The key must equal the requested type itself; asking for a nested class type, or for
            // any interface without an entry, finds nothing and falls through to the exception.
            if (ReporterFactories.TryGetValue(reporterType, out var factoryDelegate))
            {
                // Func is covariant in its result, so a delegate typed to return a class
                // implementing the interface still matches. The
                // IGetAnalyticsServerChannelsReporter entry, built with the concrete
                // AnalyticsServerChannelsReporter, passes this test when the interface is
                // requested. A delegate whose result type does not convert to TWebApiReporter
                // fails and falls through.
                if (factoryDelegate is Func<ILogger, IErrorsCollector, IDisposable?, TWebApiReporter> factory)
                {
                    return factory(logger, errorsCollector, logScope);
                }
            }

            // Reached when the type has no entry or its delegate does not match; the message names
            // the type so the missing registration can be found.
            throw new NotSupportedException($"Репортер типа {reporterType.Name} не зарегистрирован.");
        }
        
        /// <summary>
        /// Maps each supported reporter interface to a delegate that constructs its nested
        /// implementation; there are eleven entries. Being a static field of a generic class, it is
        /// built once per closed type T, and the shown code only reads it afterwards. To support a
        /// new reporter interface, add a nested class and an entry here keyed by that interface, or
        /// Create throws NotSupportedException for it.
        /// </summary>
        private static readonly IReadOnlyDictionary<Type, Delegate> ReporterFactories = new Dictionary<Type, Delegate>
        {
            [typeof(IUsersAuthenticationReporter)] = CreateReporterFactory<IUsersAuthenticationReporter>(
                (logger, errorsCollector, logScope) => new UsersAuthenticationReporter(logger, errorsCollector, logScope)),

            [typeof(IGetAnalyticsServerChannelsReporter)] = CreateReporterFactory<AnalyticsServerChannelsReporter>(
                (logger, errorsCollector, logScope) => new AnalyticsServerChannelsReporter(logger, errorsCollector, logScope)),

            [typeof(ISaveConfigurationReporter)] = CreateReporterFactory<ISaveConfigurationReporter>(
                (logger, errorsCollector, logScope) => new SaveConfigurationReporter(logger, errorsCollector, logScope)),

            [typeof(IRemoveAnalyticsServerConfigurationReporter)] = CreateReporterFactory<IRemoveAnalyticsServerConfigurationReporter>(
                (logger, errorsCollector, logScope) => new RemoveAnalyticsServerConfigurationReporter(logger, errorsCollector, logScope)),

            [typeof(IAddPairConfigurationReporter)] = CreateReporterFactory<IAddPairConfigurationReporter>(
                (logger, errorsCollector, logScope) => new AddPairConfigurationReporter(logger, errorsCollector, logScope)),

            [typeof(IUpdatePairConfigurationReporter)] = CreateReporterFactory<IUpdatePairConfigurationReporter>(
                (logger, errorsCollector, logScope) => new UpdatePairConfigurationReporter(logger, errorsCollector, logScope)),

            [typeof(IRemovePairConfigurationReporter)] = CreateReporterFactory<IRemovePairConfigurationReporter>(
                (logger, errorsCollector, logScope) => new RemovePairConfigurationReporter(logger, errorsCollector, logScope)),

            [typeof(IStartSynchronizationReporter)] = CreateReporterFactory<IStartSynchronizationReporter>(
                (logger, errorsCollector, logScope) => new StartSynchronizationReporter(logger, errorsCollector, logScope)),

            [typeof(ICancelSynchronizationReporter)] = CreateReporterFactory<ICancelSynchronizationReporter>(
                (logger, errorsCollector, logScope) => new CancelSynchronizationReporter(logger, errorsCollector, logScope)),

            [typeof(IPercoWebServerConnectionReporter)] = CreateReporterFactory<IPercoWebServerConnectionReporter>(
                (logger, errorsCollector, logScope) => new PercoWebServerConnectionReporter(logger, errorsCollector, logScope)),

            [typeof(IAddAnalyticsServerConfigurationReporter)] = CreateReporterFactory<IAddAnalyticsServerConfigurationReporter>(
                (logger, errorsCollector, logScope) => new AddAnalyticsServerConfigurationReporter(logger, errorsCollector, logScope))
        };
        
        /// <inheritdoc/>
        public ReporterContext<TWebApiReporter> Create<TWebApiReporter>() where TWebApiReporter : class
        {
            // A new logger is made on each call with T's category, so messages from every reporter
            // appear under the controller's type name.
            var logger = _loggerFactory.CreateLogger<T>();
            // The scope is opened here and handed to the reporter instead of being disposed, so it
            // stays open after Create returns.
            var logScope = BeginWebRequestScope(logger, _httpContext);
            
            // A fresh container per call keeps errors from separate Create calls apart; the same
            // object goes to the reporter as its IErrorsCollector and back to the caller in the
            // context.
            var errorsContainer = new ErrorsContainer();
            // For an unregistered type this throws NotSupportedException after the scope above has
            // already been begun.
            var reporter = CreateReporter<TWebApiReporter>(logger, errorsContainer, logScope);

            // Pairing the reporter with its container lets the caller report through one and read
            // the results from the other.
            return new ReporterContext<TWebApiReporter>(reporter, errorsContainer);
        }

        ///<inheritdoc/>
        private class UsersAuthenticationReporter(ILogger logger, IErrorsCollector errorsCollector, IDisposable? logScope)
            : ReporterBase(logger, errorsCollector, logScope), IUsersAuthenticationReporter
        {
            /// <summary>
            /// Неверный пароль
            /// </summary>
            /// <param name="login">Логин пользователя</param>
            public void InvalidPassword(string login)
            {
                // Formats the login as argument 0 of the resource text and records it with status
                // 401, the same code Unauthorized uses below.
                Add(string.Format(Resources.InvalidPassword, login), StatusCodes.Status401Unauthorized, LogLevel.Error);
            }

            /// <inheritdoc/>
            public void Unauthorized()
            {
                // Takes no arguments, so the resource text is recorded as it stands.
                Add(Resources.Unauthorized, StatusCodes.Status401Unauthorized, LogLevel.Error);
            }
        }

        ///<inheritdoc/>
        private class AnalyticsServerChannelsReporter(ILogger logger, IErrorsCollector errorsCollector, IDisposable? logScope) :
            ReporterBase(logger, errorsCollector, logScope), IGetAnalyticsServerChannelsReporter
        {
            /// <inheritdoc/>
            public void AnalyticsServerNotFound(string host)
            {
                // Records status 404 with the host formatted as argument 0 of the message.
                Add(string.Format(Resources.AnalyticsServerNotFound, host), StatusCodes.Status404NotFound, LogLevel.Error);
            }

            /// <inheritdoc/>
            public void UnknowException(Exception exception)
            {
                // The user-facing text comes from the resource while the exception goes to Add as
                // a separate argument, so its details are not placed into the message string; the
                // status is 500.
                Add(Resources.UnknowErrorUserFriendlyDescription, exception, StatusCodes.Status500InternalServerError, LogLevel.Error);
            }

            /// <inheritdoc/>
            public void AnalyticsServerUserUnauthorized(Uri uri, string login)
            {
                // login is argument 0 and uri argument 1, so the resource placeholders must follow
                // that order; Forbidden below uses the same order.
                Add(string.Format(Resources.AnalyticsServerUserUnauthorized, login, uri), StatusCodes.Status400BadRequest, LogLevel.Error);
            }

            /// <inheritdoc/>
            public void AnalyticsServerConnectionError(Uri uri)
            {
                Add(string.Format(Resources.AnalyticsServerConnectionError, uri), StatusCodes.Status400BadRequest, LogLevel.Error);
            }

            /// <inheritdoc/>
            public void AnalyticsServerRequestError()
            {
                // Both AnalyticsServerRequestError overloads in this class share one message and
                // status 400; the exception overload only adds the exception to the Add call.
                Add(Resources.AnalyticsServerSendRequestError, StatusCodes.Status400BadRequest, LogLevel.Error);
            }

            /// <inheritdoc/>
            public void AnalyticsServerRequestError(Exception exception)
            {
                Add(Resources.AnalyticsServerSendRequestError, exception, StatusCodes.Status400BadRequest, LogLevel.Error);
            }

            /// <inheritdoc/>
            public void Forbidden(Uri uri, string login)
            {
                Add(string.Format(Resources.AnalyticsServerUserForbidden, login, uri), StatusCodes.Status400BadRequest, LogLevel.Error);
            }
        }

        ///<inheritdoc/>
        private class SaveConfigurationReporter(ILogger logger, IErrorsCollector errorsCollector, IDisposable? logScope)
            : ReporterBase(logger, errorsCollector, logScope), ISaveConfigurationReporter
        {
            /// <inheritdoc/>
            public void UnknowException(Exception exception)
            {
                Add(Resources.UnknowErrorUserFriendlyDescription, exception, StatusCodes.Status500InternalServerError, LogLevel.Error);
            }

            /// <inheritdoc/>
            public void ValidationError(string error)
            {
                // The caller's text is recorded verbatim as the message, with no resource lookup,
                // as status 400.
                Add(error, StatusCodes.Status400BadRequest, LogLevel.Error);
            }

            /// <inheritdoc/>
            public void UnauthorizedAccess()
            {
                // Records status 400, not 401, here and in every other reporter that offers
                // UnauthorizedAccess.
                Add(Resources.UnauthorizedAccess, StatusCodes.Status400BadRequest, LogLevel.Error);
            }
        }
        
        ///<inheritdoc/>
        private class RemoveAnalyticsServerConfigurationReporter(ILogger logger, IErrorsCollector errorsCollector, IDisposable? logScope)
            : ReporterBase(logger, errorsCollector, logScope), IRemoveAnalyticsServerConfigurationReporter
        {
            /// <inheritdoc/>
            public void UnknowException(Exception exception)
            {
                Add(Resources.UnknowErrorUserFriendlyDescription, exception, StatusCodes.Status500InternalServerError, LogLevel.Error);
            }
            
            /// <inheritdoc/>
            public void ValidationError(string error)
            {
                Add(error, StatusCodes.Status400BadRequest, LogLevel.Error);
            }

            /// <inheritdoc/>
            public void AnalyticsServerNotFound(string host)
            {
                Add(string.Format(Resources.AnalyticsServerNotFound, host), StatusCodes.Status404NotFound, LogLevel.Error);
            }

            /// <inheritdoc/>
            public void UnauthorizedAccess()
            {
                Add(Resources.UnauthorizedAccess, StatusCodes.Status400BadRequest, LogLevel.Error);
            }
        }
        
        ///<inheritdoc/>
        private class AddPairConfigurationReporter(ILogger logger, IErrorsCollector errorsCollector, IDisposable? logScope)
            : ReporterBase(logger, errorsCollector, logScope), IAddPairConfigurationReporter
        {
            /// <inheritdoc/>
            public void UnknowException(Exception exception)
            {
                Add(Resources.UnknowErrorUserFriendlyDescription, exception, StatusCodes.Status500InternalServerError, LogLevel.Error);
            }

            /// <inheritdoc/>
            public void PercoWebServerConnectionError(Uri uri)
            {
                Add(string.Format(Resources.PercoWebServerConnectionError, uri), StatusCodes.Status400BadRequest, LogLevel.Error);
            }

            /// <inheritdoc/>
            public void PercoWebServerRequestError(string error)
            {
                // Records the caller's text with status 500, while
                // PercoWebServerConnectionReporter records the same kind of error as 400.
                Add(error, StatusCodes.Status500InternalServerError, LogLevel.Error);
            }

            /// <inheritdoc/>
            public void PercoWebServerUnauthorized(Uri uri)
            {
                Add(string.Format(Resources.PercoWebServerUnauthorized, uri), StatusCodes.Status400BadRequest, LogLevel.Error);
            }

            /// <inheritdoc/>
            public void ValidationError(string error)
            {
                Add(error, StatusCodes.Status400BadRequest, LogLevel.Error);
            }

            /// <inheritdoc/>
            public void AnalyticsServerNotFound(string host)
            {
                Add(string.Format(Resources.AnalyticsServerNotFound, host), StatusCodes.Status404NotFound, LogLevel.Error);
            }

            /// <inheritdoc/>
            public void UnauthorizedAccess()
            {
                Add(Resources.UnauthorizedAccess, StatusCodes.Status400BadRequest, LogLevel.Error);
            }

            /// <inheritdoc/>
            public void AnalyticsServerUserUnauthorized(Uri uri, string login)
            {
                Add(string.Format(Resources.AnalyticsServerUserUnauthorized, login, uri), StatusCodes.Status400BadRequest, LogLevel.Error);
            }

            /// <inheritdoc/>
            public void AnalyticsServerConnectionError(Uri uri)
            {
                Add(string.Format(Resources.AnalyticsServerConnectionError, uri), StatusCodes.Status400BadRequest, LogLevel.Error);
            }

            /// <inheritdoc/>
            public void AnalyticsServerRequestError()
            {
                // Both AnalyticsServerRequestError overloads use status 500 in this class, while
                // AnalyticsServerChannelsReporter and AddAnalyticsServerConfigurationReporter use
                // 400 for the same message, so status changes must be made per class.
                Add(Resources.AnalyticsServerSendRequestError, StatusCodes.Status500InternalServerError, LogLevel.Error);
            }

            /// <inheritdoc/>
            public void AnalyticsServerRequestError(Exception exception)
            {
                Add(Resources.AnalyticsServerSendRequestError, exception, StatusCodes.Status500InternalServerError, LogLevel.Error);
            }

            /// <inheritdoc/>
            public void Forbidden(Uri uri, string login)
            {
                Add(string.Format(Resources.AnalyticsServerUserForbidden, login, uri), StatusCodes.Status400BadRequest, LogLevel.Error);
            }

            /// <inheritdoc/>
            public void ChannelNotFound(uint channelIndex)
            {
                // A missing channel and a missing verify point are recorded as 404, while
                // AnalyticsChannelNotVerified uses 400.
                Add(string.Format(Resources.ChannelNotFound, channelIndex), StatusCodes.Status404NotFound, LogLevel.Error);
            }

            /// <inheritdoc/>
            public void AnalyticsChannelNotVerified(uint channelIndex)
            {
                Add(string.Format(Resources.AnalyticsChannelNotVerified, channelIndex), StatusCodes.Status400BadRequest, LogLevel.Error);
            }

            /// <inheritdoc/>
            public void VerifyPointNotFound(uint pointId)
            {
                Add(string.Format(Resources.VerifyPointNotFound, pointId), StatusCodes.Status404NotFound, LogLevel.Error);
            }
        }

        ///<inheritdoc/>
        private class UpdatePairConfigurationReporter(ILogger logger, IErrorsCollector errorsCollector, IDisposable? logScope)
            : ReporterBase(logger, errorsCollector, logScope), IUpdatePairConfigurationReporter
        {
            /// <inheritdoc/>
            public void UnknowException(Exception exception)
            {
                // This class has the same methods and status codes as
                // AddPairConfigurationReporter, plus PairNotFound.
                Add(Resources.UnknowErrorUserFriendlyDescription, exception, StatusCodes.Status500InternalServerError, LogLevel.Error);
            }

            /// <inheritdoc/>
            public void PercoWebServerConnectionError(Uri uri)
            {
                Add(string.Format(Resources.PercoWebServerConnectionError, uri), StatusCodes.Status400BadRequest, LogLevel.Error);
            }

            /// <inheritdoc/>
            public void PercoWebServerRequestError(string error)
            {
                Add(error, StatusCodes.Status500InternalServerError, LogLevel.Error);
            }

            /// <inheritdoc/>
            public void PercoWebServerUnauthorized(Uri uri)
            {
                Add(string.Format(Resources.PercoWebServerUnauthorized, uri), StatusCodes.Status400BadRequest, LogLevel.Error);
            }

            /// <inheritdoc/>
            public void ValidationError(string error)
            {
                Add(error, StatusCodes.Status400BadRequest, LogLevel.Error);
            }

            /// <inheritdoc/>
            public void AnalyticsServerNotFound(string host)
            {
                Add(string.Format(Resources.AnalyticsServerNotFound, host), StatusCodes.Status404NotFound, LogLevel.Error);
            }

            /// <inheritdoc/>
            public void PairNotFound(string host, Pair pair)
            {
                // Reads VerifyPointId and ChannelIndex from the pair and passes them with the host
                // as arguments 0, 1 and 2 of PairNotFound_1; a null pair throws
                // NullReferenceException before Add runs.
                Add(string.Format(Resources.PairNotFound_1, pair.VerifyPointId, pair.ChannelIndex, host), StatusCodes.Status404NotFound, LogLevel.Error);
            }

            /// <inheritdoc/>
            public void UnauthorizedAccess()
            {
                Add(Resources.UnauthorizedAccess, StatusCodes.Status400BadRequest, LogLevel.Error);
            }

            /// <inheritdoc/>
            public void AnalyticsServerUserUnauthorized(Uri uri, string login)
            {
                Add(string.Format(Resources.AnalyticsServerUserUnauthorized, login, uri), StatusCodes.Status400BadRequest, LogLevel.Error);
            }

            /// <inheritdoc/>
            public void AnalyticsServerConnectionError(Uri uri)
            {
                Add(string.Format(Resources.AnalyticsServerConnectionError, uri), StatusCodes.Status400BadRequest, LogLevel.Error);
            }

            /// <inheritdoc/>
            public void AnalyticsServerRequestError()
            {
                Add(Resources.AnalyticsServerSendRequestError, StatusCodes.Status500InternalServerError, LogLevel.Error);
            }

            /// <inheritdoc/>
            public void AnalyticsServerRequestError(Exception exception)
            {
                Add(Resources.AnalyticsServerSendRequestError, exception, StatusCodes.Status500InternalServerError, LogLevel.Error);
            }

            /// <inheritdoc/>
            public void Forbidden(Uri uri, string login)
            {
                Add(string.Format(Resources.AnalyticsServerUserForbidden, login, uri), StatusCodes.Status400BadRequest, LogLevel.Error);
            }

            /// <inheritdoc/>
            public void ChannelNotFound(uint channelIndex)
            {
                Add(string.Format(Resources.ChannelNotFound, channelIndex), StatusCodes.Status404NotFound, LogLevel.Error);
            }

            /// <inheritdoc/>
            public void AnalyticsChannelNotVerified(uint channelIndex)
            {
                Add(string.Format(Resources.AnalyticsChannelNotVerified, channelIndex), StatusCodes.Status400BadRequest, LogLevel.Error);
            }

            /// <inheritdoc/>
            public void VerifyPointNotFound(uint pointId)
            {
                Add(string.Format(Resources.VerifyPointNotFound, pointId), StatusCodes.Status404NotFound, LogLevel.Error);
            }
        }

        ///<inheritdoc/>
        private class RemovePairConfigurationReporter(ILogger logger, IErrorsCollector errorsCollector, IDisposable? logScope)
            : ReporterBase(logger, errorsCollector, logScope), IRemovePairConfigurationReporter
        {
            /// <inheritdoc/>
            public void UnknowException(Exception exception)
            {
                Add(Resources.UnknowErrorUserFriendlyDescription, exception, StatusCodes.Status500InternalServerError, LogLevel.Error);
            }
            
            /// <inheritdoc/>
            public void ValidationError(string error)
            {
                Add(error, StatusCodes.Status400BadRequest, LogLevel.Error);
            }

            /// <inheritdoc/>
            public void AnalyticsServerNotFound(string host)
            {
                Add(string.Format(Resources.AnalyticsServerNotFound, host), StatusCodes.Status404NotFound, LogLevel.Error);
            }

            /// <inheritdoc/>
            public void PairNotFound(string host, uint pointId)
            {
                // Uses the separate PairNotFound_2 resource, which receives only the point id and
                // the host, as arguments 0 and 1.
                Add(string.Format(Resources.PairNotFound_2, pointId, host), StatusCodes.Status404NotFound, LogLevel.Error);
            }

            /// <inheritdoc/>
            public void UnauthorizedAccess()
            {
                Add(Resources.UnauthorizedAccess, StatusCodes.Status400BadRequest, LogLevel.Error);
            }
        }

        ///<inheritdoc/>
        private class StartSynchronizationReporter(ILogger logger, IErrorsCollector errorsCollector, IDisposable? logScope)
            : ReporterBase(logger, errorsCollector, logScope), IStartSynchronizationReporter
        {
            /// <inheritdoc/>
            public void SynchronizationAlreadyStarted()
            {
                // Records the fixed resource text with status 400; it is the only method of this
                // reporter.
                Add(Resources.SynchronizationAlreadyStarted, StatusCodes.Status400BadRequest, LogLevel.Error);
            }
        }
        
        ///<inheritdoc/>
        private class CancelSynchronizationReporter(ILogger logger, IErrorsCollector errorsCollector, IDisposable? logScope)
            : ReporterBase(logger, errorsCollector, logScope), ICancelSynchronizationReporter
        {
            /// <inheritdoc/>
            public void SynchronizationNotYetStarted()
            {
                // As in the start reporter, the only method records fixed resource text with
                // status 400.
                Add(Resources.SynchronizationNotYetStarted, StatusCodes.Status400BadRequest, LogLevel.Error);
            }
        }

        ///<inheritdoc/>
        private class PercoWebServerConnectionReporter(ILogger logger, IErrorsCollector errorsCollector, IDisposable? logScope)
            : ReporterBase(logger, errorsCollector, logScope), IPercoWebServerConnectionReporter
        {
            /// <inheritdoc/>
            public void UnknowException(Exception exception)
            {
                Add(Resources.UnknowErrorUserFriendlyDescription, exception, StatusCodes.Status500InternalServerError, LogLevel.Error);
            }

            /// <inheritdoc/>
            public void PercoWebServerConnectionError(Uri uri)
            {
                Add(string.Format(Resources.PercoWebServerConnectionError, uri), StatusCodes.Status400BadRequest, LogLevel.Error);
            }

            /// <inheritdoc/>
            public void PercoWebServerRequestError(string error)
            {
                // Records the caller's text with status 400, where the pair reporters use 500 for
                // the same method.
                Add(error, StatusCodes.Status400BadRequest, LogLevel.Error);
            }

            /// <inheritdoc/>
            public void PercoWebServerUnauthorized(Uri uri)
            {
                Add(string.Format(Resources.PercoWebServerUnauthorized, uri), StatusCodes.Status400BadRequest, LogLevel.Error);
            }
        }

        ///<inheritdoc/>
        private class AddAnalyticsServerConfigurationReporter(ILogger logger, IErrorsCollector errorsCollector, IDisposable? logScope) :
            ReporterBase(logger, errorsCollector, logScope), IAddAnalyticsServerConfigurationReporter
        {
            /// <inheritdoc/>
            public void AnalyticsServerAlreadyExist(string serverId)
            {
                // serverId is formatted as argument 0 of the resource and recorded as status 400.
                Add(string.Format(Resources.AnalyticsServerWithServerIdAlreadyExist, serverId), StatusCodes.Status400BadRequest, LogLevel.Error);
            }

            /// <inheritdoc/>
            public void AnalyticsServerRequestError()
            {
                // Both request-error overloads in this class use status 400.
                Add(Resources.AnalyticsServerSendRequestError, StatusCodes.Status400BadRequest, LogLevel.Error);
            }

            /// <inheritdoc/>
            public void AnalyticsServerRequestError(Exception exception)
            {
                Add(Resources.AnalyticsServerSendRequestError, exception, StatusCodes.Status400BadRequest, LogLevel.Error);
            }

            /// <inheritdoc/>
            public void AnalyticsServerConnectionError(Uri uri)
            {
                Add(string.Format(Resources.AnalyticsServerConnectionError, uri), StatusCodes.Status400BadRequest, LogLevel.Error);
            }

            /// <inheritdoc/>
            public void DatabaseHostInvalid(Uri uri, string invalidHost)
            {
                // invalidHost is argument 0 and uri argument 1 in the formatted message, the
                // reverse of the order of the parameters.
                Add(string.Format(Resources.DatabaseHostInvalid, invalidHost, uri), StatusCodes.Status400BadRequest, LogLevel.Error);
            }

            /// <inheritdoc/>
            public void DatabaseHostsIsNotTheSame()
            {
                // Takes no arguments, so the resource text is recorded as it stands with status
                // 400.
                Add(Resources.DatabaseHostsIsNotTheSame, StatusCodes.Status400BadRequest, LogLevel.Error);
            }

            /// <inheritdoc/>
            public void Forbidden(Uri uri, string login)
            {
                Add(string.Format(Resources.AnalyticsServerUserForbidden, login, uri), StatusCodes.Status400BadRequest, LogLevel.Error);
            }

            /// <inheritdoc/>
            public void AnalyticsServerUserUnauthorized(Uri uri, string login)
            {
                Add(string.Format(Resources.AnalyticsServerUserUnauthorized, login, uri), StatusCodes.Status400BadRequest, LogLevel.Error);
            }

            /// <inheritdoc/>
            public void UnauthorizedAccess()
            {
                Add(Resources.UnauthorizedAccess, StatusCodes.Status400BadRequest, LogLevel.Error);
            }

            /// <inheritdoc/>
            public void UnknowException(Exception exception)
            {
                Add(Resources.UnknowErrorUserFriendlyDescription, exception, StatusCodes.Status500InternalServerError, LogLevel.Error);
            }

            /// <inheritdoc/>
            public void ValidationError(string error)
            {
                Add(error, StatusCodes.Status400BadRequest, LogLevel.Error);
            }
        }
    }
}
