/*
 * Builds per-request error reporters for an ASP.NET Core controller of type T, and pairs each
 * reporter with the error container it writes into. Every Create method runs the same steps: make
 * a logger whose category is T, open a logging scope filled with details of the current HTTP
 * request, create a fresh ErrorsContainer, and hand the logger, scope and container to a private
 * reporter class. Each reporter method turns one failure case into a call to the inherited Add
 * with a message, an HTTP status code and a log level. The caller gets back a Wrapper that holds
 * the reporter and that same container, so it can both report errors and read them back, and it
 * disposes the Wrapper when finished.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using TelreRex.Integration.PercoWeb.Interfaces;
using TelreRex.Integration.PercoWeb.Interfaces.Reporters;
using System;
using System.Collections.Generic;

namespace TelreRex.Integration.PercoWeb.Reporters
{
    /// <summary>
    /// The ControllerBase constraint ties the logger category to a controller type.
    /// CreateLogger&lt;T&gt; uses T's full type name as the category, so entries from these
    /// reporters appear under the controller that asked for them.
    /// </summary>
    public class WebApiReportersFactory<T> : IWebApiReportersFactory<T>
        where T : ControllerBase
    {
        /// <summary>
        /// Each reporter gets a new logger from this factory, and no logger is cached across Create
        /// calls.
        /// </summary>
        private readonly ILoggerFactory _loggerFactory;
        /// <summary>
        /// Captured once in the constructor and reused by every Create method, so all reporters
        /// made by one factory instance describe the same request.
        /// </summary>
        private readonly HttpContext _httpContext;

        public WebApiReportersFactory(ILoggerFactory loggerFactory, IHttpContextAccessor httpContextAccessor)
        {
            _loggerFactory = loggerFactory;
            // The null-forgiving operator only silences the compiler. If no request is active when
            // the factory is constructed, this field holds null, and BeginWebRequestScope then
            // fills its entries through null-conditional access instead of throwing.
            _httpContext = httpContextAccessor.HttpContext!;
        }

        /// <summary>
        /// Both members refer to the same ErrorsContainer instance through two interfaces: the
        /// reporter receives it as IErrorsCollector for writing, and the caller reads it here as
        /// IErrorsContainer. A using block around the Wrapper is the way this code releases a
        /// reporter.
        /// </summary>
        public record Wrapper<TWebApiReporter>(TWebApiReporter WebApiReporter, IErrorsContainer ErrorsContainer): IDisposable
        {
            public void Dispose()
            {
                // Only the reporter is disposed, and only when its runtime type implements
                // IDisposable. The errors container is left untouched, so its contents can still
                // be read after the Wrapper is disposed.
                if(this.WebApiReporter  is IDisposable disposable)
                {
                    disposable.Dispose();
                }
            }
        }

        /// <summary>
        /// Providers that support scopes attach these key-value pairs to each entry the logger
        /// writes while the scope is open. The returned handle ends the scope when it is disposed.
        /// </summary>
        private static IDisposable BeginWebRequestScope(ILogger logger, HttpContext httpContext, System.Action<Dictionary<string, object>> append = null)
        {
            Dictionary<string, object> logEntries = new()
            {
                ["RequestMethod"] = httpContext?.Request.Method,
                ["RequestPath"] = httpContext?.Request.Path,
                ["User"] = httpContext?.User.Identity?.Name ?? string.Empty,
                ["UserAddress"] = $"{httpContext?.Connection.RemoteIpAddress}:{httpContext?.Connection.RemotePort}",
                ["TraceIdentifier"] = httpContext?.TraceIdentifier
            };

            // The callback runs after the five standard keys are set. Through the indexer it can
            // add keys or overwrite any of them before the scope opens.
            if (append != null)
            {
                append(logEntries);
            }

            return logger.BeginScope(logEntries);
        }

        #region Auth

        /// <summary>
        /// Calling any Create method twice gives two independent containers and scopes. Errors
        /// reported through one reporter are therefore not visible in the other reporter's Wrapper,
        /// and the only thing the two share is the captured HttpContext.
        /// </summary>
        public Wrapper<IUsersAuthenticationReporter> CreateUsersAuthenticationReporter()
        {
            var logger = _loggerFactory.CreateLogger<T>();
            // The scope opens when the reporter is created, before any error is reported, and this
            // method never closes it. The factory keeps no reference to the handle once it has
            // passed it to the reporter.
            var logScope = BeginWebRequestScope(logger, _httpContext);
            // This one instance acts as both writer and reader: it goes to the reporter
            // constructor and to the Wrapper on the return line.
            var errorsCollector = new ErrorsContainer();

            return new Wrapper<IUsersAuthenticationReporter>(new UsersAuthenticationReporter(logger, errorsCollector, logScope), errorsCollector);
        }

        /// <summary>
        /// Both authentication failures map to 401 Unauthorized at Error level.
        /// </summary>
        private class UsersAuthenticationReporter : ReporterBase, IUsersAuthenticationReporter
        {
            public UsersAuthenticationReporter(ILogger logger, IErrorsCollector errorsCollector, IDisposable logScope)
                : base(logger, errorsCollector, logScope)
            {
            }

            public void InvalidPassword(string login)
            {
                // The login fills placeholder {0} of the resource text. string.Format throws
                // FormatException if the text refers to a placeholder index that has no matching
                // argument.
                Add(string.Format(Resources.InvalidPassword, login), StatusCodes.Status401Unauthorized, LogLevel.Error);
            }

            public void Unauthorized()
            {
                Add(Resources.Unauthorized, StatusCodes.Status401Unauthorized, LogLevel.Error);
            }
        }

        #endregion Auth

        #region Add server

        /// <summary>
        /// Follows the same steps as CreateUsersAuthenticationReporter, with
        /// AnalyticsServerChannelsReporter as the reporter.
        /// </summary>
        public Wrapper<IGetAnalyticsServerChannelsReporter> CreateAnalyticsServerChannelsReporter()
        {
            var logger = _loggerFactory.CreateLogger<T>();
            var logScope = BeginWebRequestScope(logger, _httpContext);
            var errorsCollector = new ErrorsContainer();

            return new Wrapper<IGetAnalyticsServerChannelsReporter>(new AnalyticsServerChannelsReporter(logger, errorsCollector, logScope), errorsCollector);
        }

        /// <summary>
        /// In this reporter a missing server gives 404 and an unexpected exception gives 500.
        /// Authorization, forbidden, connection and request failures against the analytics server
        /// all give 400 rather than 401 or 403.
        /// </summary>
        private class AnalyticsServerChannelsReporter : ReporterBase,
                                                        IGetAnalyticsServerChannelsReporter
        {
            public AnalyticsServerChannelsReporter(ILogger logger, IErrorsCollector errorsCollector, IDisposable logScope)
                : base(logger, errorsCollector, logScope)
            {
            }

            public void AnalyticsServerNotFound(string host)
            {
                Add(string.Format(Resources.AnalyticsServerNotFound, host), StatusCodes.Status404NotFound, LogLevel.Error);
            }

            public void UnknowException(Exception exception)
            {
                // The message is the fixed resource text, not exception.Message, and the exception
                // goes to Add as a separate argument.
                Add(Resources.UnknowErrorUserFriendlyDescription, exception, StatusCodes.Status500InternalServerError, LogLevel.Error);
            }

            public void Unauthorized(Uri uri, string login)
            {
                // Argument order matters here: login fills {0} and uri fills {1} in the resource
                // text, which is the reverse of the parameter order.
                Add(string.Format(Resources.AnalyticsServerUserUnauthorized, login, uri), StatusCodes.Status400BadRequest, LogLevel.Error);
            }

            public void ConnectionError(Uri uri)
            {
                Add(string.Format(Resources.AnalyticsServerConnectionError, uri), StatusCodes.Status400BadRequest, LogLevel.Error);
            }

            /// <summary>
            /// The two overloads share one message and one status. This one has no exception, while
            /// the next passes its exception to the Add overload that accepts one.
            /// </summary>
            public void AnalyticsServerSendRequestError()
            {
                Add(Resources.AnalyticsServerSendRequestError, StatusCodes.Status400BadRequest, LogLevel.Error);
            }

            public void AnalyticsServerSendRequestError(Exception exception)
            {
                Add(Resources.AnalyticsServerSendRequestError, exception, StatusCodes.Status400BadRequest, LogLevel.Error);
            }

            public void Forbidden(Uri uri, string login)
            {
                // Like Unauthorized, login fills {0} and uri fills {1}, with status 400.
                Add(string.Format(Resources.AnalyticsServerUserForbidden, login, uri), StatusCodes.Status400BadRequest, LogLevel.Error);
            }
        }

        public Wrapper<ISaveConfigurationReporter> CreateSaveConfigurationReporter()
        {
            var logger = _loggerFactory.CreateLogger<T>();
            var logScope = BeginWebRequestScope(logger, _httpContext);
            var errorsCollector = new ErrorsContainer();

            return new Wrapper<ISaveConfigurationReporter>(new SaveConfigurationReporter(logger, errorsCollector, logScope), errorsCollector);
        }

        /// <summary>
        /// Validation and access failures give 400, and only an unexpected exception gives 500.
        /// </summary>
        private class SaveConfigurationReporter : ReporterBase,
                                                  ISaveConfigurationReporter
        {
            public SaveConfigurationReporter(ILogger logger, IErrorsCollector errorsCollector, IDisposable logScope)
                : base(logger, errorsCollector, logScope)
            {
            }

            public void UnknowException(Exception exception)
            {
                Add(Resources.UnknowErrorUserFriendlyDescription, exception, StatusCodes.Status500InternalServerError, LogLevel.Error);
            }

            public void ValidationError(string error)
            {
                // The caller's text goes to Add as the message with no resource lookup or
                // string.Format applied in this method.
                Add(error, StatusCodes.Status400BadRequest, LogLevel.Error);
            }

            public void UnauthorizedAccess()
            {
                Add(Resources.UnauthorizedAccess, StatusCodes.Status400BadRequest, LogLevel.Error);
            }
        }

        #endregion Add server

        #region Remove server

        public Wrapper<IRemoveAnalyticsServerConfigurationReporter> CreateRemoveAnalyticsServerConfigurationReporter()
        {
            var logger = _loggerFactory.CreateLogger<T>();
            var logScope = BeginWebRequestScope(logger, _httpContext);
            var errorsCollector = new ErrorsContainer();

            return new Wrapper<IRemoveAnalyticsServerConfigurationReporter>(new RemoveAnalyticsServerConfigurationReporter(logger, errorsCollector, logScope), errorsCollector);
        }

        /// <summary>
        /// Covers the same cases as SaveConfigurationReporter, plus a 404 when the named server is
        /// absent.
        /// </summary>
        private class RemoveAnalyticsServerConfigurationReporter : ReporterBase,
                                                                   IRemoveAnalyticsServerConfigurationReporter
        {
            public RemoveAnalyticsServerConfigurationReporter(ILogger logger, IErrorsCollector errorsCollector, IDisposable logScope)
                : base(logger, errorsCollector, logScope)
            {
            }

            public void UnknowException(Exception exception)
            {
                Add(Resources.UnknowErrorUserFriendlyDescription, exception, StatusCodes.Status500InternalServerError, LogLevel.Error);
            }

            public void ValidationError(string error)
            {
                Add(error, StatusCodes.Status400BadRequest, LogLevel.Error);
            }

            public void AnalyticsServerNotFound(string host)
            {
                // The host fills {0} of the not-found text, the same formatting used by the
                // channels reporter.
                Add(string.Format(Resources.AnalyticsServerNotFound, host), StatusCodes.Status404NotFound, LogLevel.Error);
            }

            public void UnauthorizedAccess()
            {
                Add(Resources.UnauthorizedAccess, StatusCodes.Status400BadRequest, LogLevel.Error);
            }
        }
        #endregion Remove server

        #region Add pair

        public Wrapper<ISavePairConfigurationReporter> CreateSavePairConfigurationReporter()
        {
            var logger = _loggerFactory.CreateLogger<T>();
            var logScope = BeginWebRequestScope(logger, _httpContext);
            var errorsCollector = new ErrorsContainer();

            return new Wrapper<ISavePairConfigurationReporter>(new SavePairConfigurationReporter(logger, errorsCollector, logScope), errorsCollector);
        }

        /// <summary>
        /// Adds PairNotFound, which gives 404, to the cases shared with the server-removal
        /// reporter.
        /// </summary>
        private class SavePairConfigurationReporter : ReporterBase,
                                                      ISavePairConfigurationReporter
        {
            public SavePairConfigurationReporter(ILogger logger, IErrorsCollector errorsCollector, IDisposable logScope)
                : base(logger, errorsCollector, logScope)
            {
            }

            public void UnknowException(Exception exception)
            {
                Add(Resources.UnknowErrorUserFriendlyDescription, exception, StatusCodes.Status500InternalServerError, LogLevel.Error);
            }

            public void ValidationError(string error)
            {
                Add(error, StatusCodes.Status400BadRequest, LogLevel.Error);
            }

            public void AnalyticsServerNotFound(string host)
            {
                Add(string.Format(Resources.AnalyticsServerNotFound, host), StatusCodes.Status404NotFound, LogLevel.Error);
            }

            public void PairNotFound(string host, uint pointId)
            {
                // Here pointId fills {0} and host fills {1}, the reverse of the parameter list.
                // With host "srv1" and pointId 7, a resource text of the form "Point {0} on {1}"
                // would read "Point 7 on srv1".
                Add(string.Format(Resources.PairNotFound, pointId, host), StatusCodes.Status404NotFound, LogLevel.Error);
            }

            public void UnauthorizedAccess()
            {
                Add(Resources.UnauthorizedAccess, StatusCodes.Status400BadRequest, LogLevel.Error);
            }
        }

        #endregion Add pair

        #region Synchronization

        public Wrapper<IStartSynchronizationReporter> CreateStartSynchronizationReporter()
        {
            var logger = _loggerFactory.CreateLogger<T>();
            var logScope = BeginWebRequestScope(logger, _httpContext);
            var errorsCollector = new ErrorsContainer();

            return new Wrapper<IStartSynchronizationReporter>(new StartSynchronizationReporter(logger, errorsCollector, logScope), errorsCollector);
        }

        /// <summary>
        /// Carries a single case with status 400: a start request made while synchronization is
        /// already running.
        /// </summary>
        private class StartSynchronizationReporter : ReporterBase,
                                                     IStartSynchronizationReporter
        {
            public StartSynchronizationReporter(ILogger logger, IErrorsCollector errorsCollector, IDisposable logScope)
                : base(logger, errorsCollector, logScope)
            {
            }

            public void SynchronizationAlreadyStarted()
            {
                Add(Resources.SynchronizationAlreadyStarted, StatusCodes.Status400BadRequest, LogLevel.Error);
            }
        }

        public Wrapper<ICancelSynchronizationReporter> CreateCancelSynchronizationReporter()
        {
            var logger = _loggerFactory.CreateLogger<T>();
            var logScope = BeginWebRequestScope(logger, _httpContext);
            var errorsCollector = new ErrorsContainer();

            return new Wrapper<ICancelSynchronizationReporter>(new CancelSynchronizationReporter(logger, errorsCollector, logScope), errorsCollector);
        }

        /// <summary>
        /// The counterpart of StartSynchronizationReporter, with status 400 when a cancel arrives
        /// before any synchronization has started.
        /// </summary>
        private class CancelSynchronizationReporter : ReporterBase,
                                                     ICancelSynchronizationReporter
        {
            public CancelSynchronizationReporter(ILogger logger, IErrorsCollector errorsCollector, IDisposable logScope)
                : base(logger, errorsCollector, logScope)
            {
            }

            public void SynchronizationNotYetStarted()
            {
                Add(Resources.SynchronizationNotYetStarted, StatusCodes.Status400BadRequest, LogLevel.Error);
            }
        }

        #endregion Synchronization

        #region Server connection

        public Wrapper<IPercoWebServerConnectionReporter> CreatePercoWebServerConnectionReporter()
        {
            var logger = _loggerFactory.CreateLogger<T>();
            var logScope = BeginWebRequestScope(logger, _httpContext);
            var errorsCollector = new ErrorsContainer();

            return new Wrapper<IPercoWebServerConnectionReporter>(new PercoWebServerConnectionReporter(logger, errorsCollector, logScope), errorsCollector);
        }

        /// <summary>
        /// Only two cases exist here: an unexpected exception with 500, and a request error whose
        /// text comes from the caller, with 400.
        /// </summary>
        private class PercoWebServerConnectionReporter : ReporterBase, IPercoWebServerConnectionReporter
        {
            public PercoWebServerConnectionReporter(ILogger logger, IErrorsCollector errorsCollector, IDisposable logScope)
                : base(logger, errorsCollector, logScope)
            {
            }

            public void UnknowException(Exception exception)
            {
                Add(Resources.UnknowErrorUserFriendlyDescription, exception, StatusCodes.Status500InternalServerError, LogLevel.Error);
            }

            public void RequestError(string error)
            {
                // As with ValidationError elsewhere, the caller's text goes to Add unchanged and
                // is not formatted in this method.
                Add(error, StatusCodes.Status400BadRequest, LogLevel.Error);
            }
        }
        #endregion Server connection

        #region Получение информации о добавленных серверах

        public Wrapper<IAddAnalyticsServerConfigurationReporter> CreateAddAnalyticsServerConfigurationReporter()
        {
            var logger = _loggerFactory.CreateLogger<T>();
            var logScope = BeginWebRequestScope(logger, _httpContext);
            var errorsCollector = new ErrorsContainer();

            return new Wrapper<IAddAnalyticsServerConfigurationReporter>(new AddAnalyticsServerConfigurationReporter(logger, errorsCollector, logScope), errorsCollector);
        }

        /// <summary>
        /// The largest reporter. Validation, access, authentication, forbidden, connection,
        /// database-host, send-request and duplicate-server cases all map to 400, and only
        /// UnknowException maps to 500.
        /// </summary>
        private class AddAnalyticsServerConfigurationReporter : ReporterBase,
                                                                IAddAnalyticsServerConfigurationReporter
        {
            public AddAnalyticsServerConfigurationReporter(ILogger logger, IErrorsCollector errorsCollector, IDisposable logScope)
                : base(logger, errorsCollector, logScope)
            {
            }

            public void ValidationError(string error)
            {
                Add(error, StatusCodes.Status400BadRequest, LogLevel.Error);
            }

            public void UnauthorizedAccess()
            {
                Add(Resources.UnauthorizedAccess, StatusCodes.Status400BadRequest, LogLevel.Error);
            }

            public void Unauthorized(Uri uri, string login)
            {
                Add(string.Format(Resources.AnalyticsServerUserUnauthorized, login, uri), StatusCodes.Status400BadRequest, LogLevel.Error);
            }

            public void UnknowException(Exception exception)
            {
                Add(Resources.UnknowErrorUserFriendlyDescription, exception, StatusCodes.Status500InternalServerError, LogLevel.Error);
            }

            public void ConnectionError(Uri uri)
            {
                Add(string.Format(Resources.AnalyticsServerConnectionError, uri), StatusCodes.Status400BadRequest, LogLevel.Error);
            }

            public void DatabaseHostsIsNotTheSame()
            {
                // The message is a fixed resource text with no arguments, so the caller cannot say
                // which hosts differed.
                Add(Resources.DatabaseHostsIsNotTheSame, StatusCodes.Status400BadRequest, LogLevel.Error);
            }

            public void DatabaseHostInvalid(Uri uri, string invalidHost)
            {
                // invalidHost fills {0} and uri fills {1}, again the reverse of the parameter
                // order.
                Add(string.Format(Resources.DatabaseHostInvalid, invalidHost, uri), StatusCodes.Status400BadRequest, LogLevel.Error);
            }

            public void AnalyticsServerSendRequestError()
            {
                Add(Resources.AnalyticsServerSendRequestError, StatusCodes.Status400BadRequest, LogLevel.Error);
            }

            public void AnalyticsServerSendRequestError(Exception exception)
            {
                Add(Resources.AnalyticsServerSendRequestError, exception, StatusCodes.Status400BadRequest, LogLevel.Error);
            }

            public void AnalyticsServerAlreadyExist(string serverId)
            {
                // serverId fills {0} of the duplicate-server text.
                Add(string.Format(Resources.AnalyticsServerWithServerIdAlreadyExist, serverId), StatusCodes.Status400BadRequest, LogLevel.Error);
            }

            public void Forbidden(Uri uri, string login)
            {
                // login fills {0} and uri fills {1}, matching Unauthorized above, with status 400.
                Add(string.Format(Resources.AnalyticsServerUserForbidden, login, uri), StatusCodes.Status400BadRequest, LogLevel.Error);
            }
        }

        #endregion Получение информации о добавленных серверах
    }
}
