/*
 * Collects authentication failures reported through AuthenticationApi.IReporter. Each handler
 * builds a message, appends a typed error to an in-memory list, and writes the same text as an
 * error to the app events log under the authentication-service marker. Errors accumulate across
 * calls until ClearErrors empties the list, so Errors and HasErrors cover everything reported
 * since the last clear. The error classes differ only by type, which lets callers tell encryption,
 * decryption and server failures apart while sharing the base rule that Message is non-empty.
 */
using System.Collections.Generic;
using TelreRex.Enterprise.SDK.API;
using System;
using System.Linq;
using TelreRex.Client.SDK;
using TelreRex.Client.Models;

namespace TelreRex.Client.Localization
{
    public class AuthenticationServiceReporter : AuthenticationApi.IReporter
    {
        private readonly Marker _marker = Markers.AuthenticationService;
        /// <summary>
        /// Grows by one entry per reported failure, and only ClearErrors removes entries.
        /// </summary>
        private readonly List<AuthenticationServiceError> _errors = new List<AuthenticationServiceError>();
        private readonly IAppEventsLog _appEventsLog;

        public IReadOnlyList<AuthenticationServiceError> Errors => _errors;
        public bool HasErrors => _errors.Any();
        public AuthenticationMethod LastAuthenticationMethod { get; set; }

        public AuthenticationServiceReporter(IAppEventsLog appEventsLog)
        {
            _appEventsLog = appEventsLog ?? throw new ArgumentNullException(nameof(appEventsLog));
        }

        public void EncryptError(Exception exception)
        {
            // The localized text becomes both the stored error and the log line; the exception
            // itself reaches only the log.
            var error = Global.Language.EncryptError;
            _errors.Add(new EncryptError(error));
            _appEventsLog.Error(_marker, error, exception: exception);
        }

        public void DecryptError(Exception exception)
        {
            var error = Global.Language.DecryptError;
            _errors.Add(new DecryptError(error));
            _appEventsLog.Error(_marker, error, exception: exception);
        }

        public void EnterpriseServerError(string error)
        {
            _errors.Add(new EnterpriseServerError(error));
            _appEventsLog.Error(_marker, error);
        }

        public void ClearErrors()
        {
            _errors.Clear();
        }

        public void ParseTokenError(Exception exception)
        {
            // Inserts the exception message into the localized template and stores the result as
            // an EnterpriseServerError, the same type EnterpriseServerError(string) uses, so
            // callers see token failures as server errors.
            var error = string.Format(Global.Language.EnterpriseError_ErrorReadAuthToken, exception.Message);
            _errors.Add(new EnterpriseServerError(error));
            _appEventsLog.Error(_marker, error);
        }

        public void RefreshTokenError(Exception exception)
        {
            var error = string.Format(Global.Language.EnterpriseError_ErrorGetAuthToken, exception.Message);
            _errors.Add(new EnterpriseServerError(error));
            _appEventsLog.Error(_marker, error);
        }
    }

    public abstract class AuthenticationServiceError
    {
        public string Message { get; }

        protected AuthenticationServiceError(string message)
        {
            // Rejects null or empty text, so a reporter method whose message comes out empty
            // throws here, before the list is changed or anything is logged.
            if (string.IsNullOrEmpty(message)) throw new ArgumentException($"'{nameof(message)}' cannot be null or empty.", nameof(message));

            Message = message;
        }
    }

    public class EnterpriseServerError : AuthenticationServiceError
    {
        public EnterpriseServerError(string message) : base(message)
        {
        }
    }

    public class DecryptError : AuthenticationServiceError
    {
        public DecryptError(string message) : base(message)
        {
        }
    }

    public class EncryptError : AuthenticationServiceError
    {
        public EncryptError(string message) : base(message)
        {
        }
    }
}
