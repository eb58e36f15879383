/*
 * Builds reporters for three operations: synchronization, person verification and car
 * verification. Each reporter is paired with its own new ErrorsContainer. Every Create method
 * makes a logger whose category comes from the caller's TContext. It passes one container instance
 * both as the reporter's errors collector and as the wrapper's ErrorsContainer, so problems
 * reported through the reporter can be read back from the wrapper. Each private reporter turns a
 * reported condition into a formatted resource message and passes it to ReporterBase.Add with
 * LogLevel.Error.
 */
using Microsoft.Extensions.Logging;
using TelreRex.Integration.PercoWeb.Interfaces;
using TelreRex.Integration.PercoWeb.Interfaces.Reporters;

namespace TelreRex.Integration.PercoWeb.Reporters;

public class ReportersFactory : IReportersFactory
{
    public ReportersFactory(ILoggerFactory loggerFactory)
    {
        _loggerFactory = loggerFactory;
    }

    /// <summary>
    /// TContext has no constraint and only sets the logger category through
    /// CreateLogger&lt;TContext&gt;. Two calls give two independent reporters and containers.
    /// </summary>
    public Wrapper<ISynchronizeReporter> CreateSynchronizeReporter<TContext>()
    {
        // A fresh container on each call keeps errors from different reporters apart. Passing this
        // same instance to the reporter and to the wrapper is what links the reported errors to
        // Wrapper.ErrorsContainer.
        var errorsContainer = new ErrorsContainer();
        return new(new SynchronizationReporter(_loggerFactory.CreateLogger<TContext>(),
                                               errorsCollector: errorsContainer),
                   errorsContainer);
    }

    public Wrapper<IVerifyPersonReporter> CreateVerifyPersonReporter<TContext>()
    {
        var errorsContainer = new ErrorsContainer();
        return new(new VerifyPersonReporter(_loggerFactory.CreateLogger<TContext>(),
                                            errorsCollector: errorsContainer),
                   errorsContainer);
    }

    public Wrapper<IVerifyCarReporter> CreateVerifyCarReporter<TContext>()
    {
        var errorsContainer = new ErrorsContainer();
        return new(new VerifyCarReporter(_loggerFactory.CreateLogger<TContext>(),
                                         errorsCollector: errorsContainer),
                   errorsContainer);
    }

    private readonly ILoggerFactory _loggerFactory;

    /// <summary>
    /// As a record, two wrappers compare equal when they hold the same reporter and container
    /// references. Dispose acts only on the reporter; the errors container is never disposed here,
    /// so it can still be read after the reporter is disposed.
    /// </summary>
    public record Wrapper<TReporter>(TReporter Reporter,
                                     IErrorsContainer ErrorsContainer) : IDisposable
    {
        public void Dispose()
        {
            // A reporter that does not implement IDisposable is left untouched, so disposing the
            // wrapper is then a no-op.
            if (Reporter is IDisposable disposable)
            {
                disposable.Dispose();
            }
        }
    }

    /// <summary>
    /// Implements many narrow reporter interfaces, so one instance can be handed out under any of
    /// these interface types while all messages reach the same errors collector. The factory never
    /// passes logScope, so it stays null.
    /// </summary>
    private class SynchronizationReporter(ILogger    logger,
                                          IErrorsCollector errorsCollector,
                                          IDisposable?      logScope = null)
        : ReporterBase(logger,
                       errorsCollector: errorsCollector,
                       logScope: logScope),
          ISynchronizeReporter,
          ICreateSynchronizerReporter,
          IAnalyticsServerConnectionReporter,
          IUnknowExceptionReporter,
          IAnalyticsServerSendRequestReporter,
          IPercoWebServerConnectionReporter,
          ISynchronizePersonReporter,
          IAddPersonReporter,
          IValidateCarsReporter
    {
        /// <summary>
        /// The exception is passed to Add together with a resource description rather than its own
        /// message.
        /// </summary>
        public void UnknowException(Exception exception)
        {
            Add(Resources.UnknowErrorUserFriendlyDescription, exception, LogLevel.Error);
        }

        /// <summary>
        /// Both car-number checks pass the number first and the name second, so the resource
        /// placeholders must follow that order.
        /// </summary>
        public void CarNumberContainsWrongCountry(string number,
                                                  string name)
        {
            Add(string.Format(Resources.CarNumberContainsWrongCountry, number, name), LogLevel.Error);
        }

        public void CarNumberContainsCyrillicSymbols(string number,
                                                     string name)
        {
            Add(string.Format(Resources.CarNumberContainsCyrillicSymbols, number, name), LogLevel.Error);
        }

        public void InvalidFio(string name)
        {
            Add(string.Format(Resources.InvalidFio, name), LogLevel.Error);
        }

        public void Unauthorized(Uri    uri,
                                 string login)
        {
            // The login is the first format argument and the URI the second, the reverse of the
            // parameter order.
            Add(string.Format(Resources.AnalyticsServerUserUnauthorized, login, uri), LogLevel.Error);
        }

        public void RequestError(string error)
        {
            // Unlike the verify reporters' RequestError, this call passes an extra 500 argument to
            // the Add overload alongside the raw error text. The text is used as given, not
            // formatted from a resource.
            Add(error, 500, LogLevel.Error);
        }

        public void ConnectionError(Uri uri)
        {
            Add(string.Format(Resources.AnalyticsServerConnectionError, uri), LogLevel.Error);
        }

        public void AnalyticsServersIsRequired()
        {
            Add(Resources.AnalyticsServersIsRequired, LogLevel.Error);
        }

        public void AnalyticsServerSendRequestError()
        {
            Add(Resources.AnalyticsServerSendRequestError, LogLevel.Error);
        }

        /// <summary>
        /// This overload shares the message of the parameterless one but also passes the exception
        /// to Add.
        /// </summary>
        public void AnalyticsServerSendRequestError(Exception exception)
        {
            Add(Resources.AnalyticsServerSendRequestError, exception, LogLevel.Error);
        }

        public void PhotoIsRequired(string name)
        {
            // Only this method trims the name, removing trailing whitespace before formatting, so
            // "Ivan  " appears as "Ivan". A null name throws here instead of being formatted.
            Add(string.Format(Resources.PhotoIsRequired, name.TrimEnd()), LogLevel.Error);
        }

        public void ThereAreManyFacesInPhoto(string name)
        {
            Add(string.Format(Resources.ThereAreManyFacesInPhoto, name), LogLevel.Error);
        }

        public void Forbidden(Uri    uri,
                              string login)
        {
            Add(string.Format(Resources.AnalyticsServerUserForbidden, login, uri), LogLevel.Error);
        }

    }

    /// <summary>
    /// VerifyCarReporter and VerifyPersonReporter have the same methods and secondary interfaces.
    /// They differ only in their top-level interface and the resource used by Timeout.
    /// </summary>
    private class VerifyCarReporter(ILogger    logger,
                                    IErrorsCollector errorsCollector,
                                    IDisposable?      logScope = null)
        : ReporterBase(logger,
                       errorsCollector: errorsCollector,
                       logScope: logScope),
          IVerifyCarReporter,
          ISearchBindingReporter,
          IWaitUntilReporter,
          IAnalyticsServerConnectionReporter,
          IUnknowExceptionReporter,
          IPercoWebServerConnectionReporter
    {
        public void BindingNotFound(uint pointId)
        {
            // The unsigned point id is formatted into the message, so a missing binding reports
            // which point was looked up.
            Add(string.Format(Resources.BindingNotFound, pointId), LogLevel.Error);
        }

        public void UnknowException(Exception exception)
        {
            Add(Resources.UnknowErrorUserFriendlyDescription, exception, LogLevel.Error);
        }

        public void Unauthorized(Uri    uri,
                                 string login)
        {
            Add(string.Format(Resources.AnalyticsServerUserUnauthorized, login, uri), LogLevel.Error);
        }

        public void RequestError(string error)
        {
            // RequestError forwards the error text unchanged with no numeric argument.
            Add(error, LogLevel.Error);
        }

        public void ConnectionError(Uri uri)
        {
            Add(string.Format(Resources.AnalyticsServerConnectionError, uri), LogLevel.Error);
        }

        public void Timeout()
        {
            // Timeout takes no details, so its message is the fixed resource text alone.
            Add(Resources.VerifyCarTimeout, LogLevel.Error);
        }

    }

    private class VerifyPersonReporter(ILogger    logger,
                                       IErrorsCollector errorsCollector,
                                       IDisposable?      logScope = null)
        : ReporterBase(logger,
                       errorsCollector: errorsCollector,
                       logScope: logScope),
          IVerifyPersonReporter,
          ISearchBindingReporter,
          IWaitUntilReporter,
          IAnalyticsServerConnectionReporter,
          IUnknowExceptionReporter,
          IPercoWebServerConnectionReporter
    {
        public void BindingNotFound(uint pointId)
        {
            Add(string.Format(Resources.BindingNotFound, pointId), LogLevel.Error);
        }

        public void UnknowException(Exception exception)
        {
            Add(Resources.UnknowErrorUserFriendlyDescription, exception, LogLevel.Error);
        }

        public void Unauthorized(Uri    uri,
                                 string login)
        {
            Add(string.Format(Resources.AnalyticsServerUserUnauthorized, login, uri), LogLevel.Error);
        }

        public void ConnectionError(Uri uri)
        {
            Add(string.Format(Resources.AnalyticsServerConnectionError, uri), LogLevel.Error);
        }

        public void Timeout()
        {
            // Same as the car reporter's Timeout except that it uses the person-specific timeout
            // resource.
            Add(Resources.VerifyPersonTimeout, LogLevel.Error);
        }

        public void RequestError(string error)
        {
            Add(error, LogLevel.Error);
        }

    }

}
