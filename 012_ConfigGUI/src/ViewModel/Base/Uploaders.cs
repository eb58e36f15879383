/*
 * Wraps the create, edit and delete calls of the analytics service's licence-plate recognition
 * client for five kinds of record: car owners, models, organizations, groups and colors. Each
 * concrete uploader inherits the shared service, the server Uri and a 15-second timeout from
 * UploaderBase, and four of the five pass these along through GetParameters. Every method turns
 * failure into a plain result, null for add and edit and false for delete, so callers never see
 * exceptions. When an HttpApiException is a timeout, connect failure or not-authenticated error,
 * the method first awaits a fresh login through TryReconnectAsync and then returns that failure
 * value, without passing on the login outcome.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;

namespace ConfigGUI.ViewModel.Base
{

    /// <summary>
    /// Holds what every uploader shares: the service client, the server address and the per-request
    /// timeout. Subclasses reach the address only through GetParameters, because Uri is private.
    /// </summary>
    public abstract class UploaderBase
    {
        /// <summary>
        /// Fixed request limit of 15 seconds, copied into each RequestParameters; no constructor
        /// argument changes it.
        /// </summary>
        private readonly TimeSpan _timeout = TimeSpan.FromSeconds(15);
        /// <summary>
        /// Client whose LicensePlateRecognition member carries the HTTP calls and whose LoginAsync
        /// is used to renew the session.
        /// </summary>
        protected AnalyticServiceHttp Service { get; }

        private Uri Uri { get; }

        /// <summary>
        /// Builds a new RequestParameters on each call, so no two requests share one parameter
        /// object.
        /// </summary>
        protected RequestParameters GetParameters()
        {
            return new RequestParameters {ServerAddress = Uri, Timeout = _timeout};
        }

        /// <summary>
        /// Both arguments are checked here at run time; the [NotNull] marks on the derived
        /// constructors are only annotations, so this is where a null service or uri throws
        /// ArgumentNullException.
        /// </summary>
        public UploaderBase(AnalyticServiceHttp service, Uri uri)
        {
            Service = service ?? throw new ArgumentNullException(nameof(service));
            Uri = uri ?? throw new ArgumentNullException(nameof(uri));
        }

        /// <summary>
        /// Logs in again and reports the outcome as a status object instead of throwing. An
        /// HttpApiException becomes a message through HttpHelper.RecognizeConnectError; any other
        /// exception, including one raised because cancellationToken was cancelled, yields its raw
        /// Message. The uploaders below await this but ignore the returned status.
        /// </summary>
        protected async Task<IReconnectStatus> TryReconnectAsync(CancellationToken cancellationToken)
        {
            try
            {
                await Service.LoginAsync(cancellationToken);
                return new SuccessReconnectStatus();
            }
            catch (HttpApiException ex)
            {
                var message = HttpHelper.RecognizeConnectError(ex);
                return new FailReconnectStatus(message);
            }
            catch (Exception ex)
            {
                return new FailReconnectStatus(ex.Message);
            }
        }

        /// <summary>
        /// Decides whether a failed request warrants a new login: only timeouts, connect failures
        /// and not-authenticated errors qualify. Other HttpApiException types give false, and so
        /// does a null argument, because a type pattern never matches null.
        /// </summary>
        protected bool IsAuthenticationException(HttpApiException? ex)
        {
            if (ex is HttpTimeoutException || ex is ConnectFailureException || ex is NotAuthException)
                return true;

            return false;
        }
    }

    /// <summary>
    /// Adds, edits and deletes car owners. All three methods share one shape: a single service
    /// call, a reconnect on session-type failures, then a null or false result.
    /// </summary>
    public class HttpOwnerUploader : UploaderBase, IHttpOwnerUploader
    {
        public HttpOwnerUploader([NotNull]AnalyticServiceHttp service, [NotNull] Uri uri) : base(service, uri)
        {
        }

        /// <summary>
        /// Returns the owner the server created, or null on any failure. Example: if the server
        /// times out with HttpTimeoutException, IsAuthenticationException gives true, LoginAsync is
        /// awaited, and the caller still receives null.
        /// </summary>
        public async Task<CarOwner?> UploadAsync(AddCarOwner addCarOwner, CancellationToken cancellationToken)
        {
            try
            {
                // ConfigureAwait(false) lets the continuation, including the catch blocks and the
                // reconnect, run without returning to the caller's synchronization context such as
                // the UI thread.
                return await Service.LicensePlateRecognition.AddCarOwnerAsync(addCarOwner, GetParameters(), cancellationToken).ConfigureAwait(false);
            }
            catch (HttpApiException e)
            {
                if (IsAuthenticationException(e))
                    await TryReconnectAsync(cancellationToken);
                // Reached after the reconnect attempt too, so null here does not tell the caller
                // whether the session was renewed.
                return null;
            }
            catch (Exception)
            {
                // ignore
                return null;
            }
        }

        /// <summary>
        /// Sends the edited owner and returns the server's version. Null covers request errors and
        /// any other exception as well, including cancellation through cancellationToken, which the
        /// general catch swallows instead of rethrowing.
        /// </summary>
        public async Task<CarOwner?> UpdateAsync(ModifyCarOwner updatedCarOwner, CancellationToken cancellationToken)
        {
            try
            {
                return await Service.LicensePlateRecognition.EditCarOwnerAsync(updatedCarOwner, GetParameters(), cancellationToken).ConfigureAwait(false);
            }
            catch (HttpApiException e)
            {
                if (IsAuthenticationException(e))
                    await TryReconnectAsync(cancellationToken);
                return null;
            }
            catch (Exception)
            {
                // ignore
                return null;
            }
        }

        /// <summary>
        /// Returns the server's own boolean on success. False also follows every exception, so a
        /// false result cannot tell a refused delete from a failed request.
        /// </summary>
        public async Task<bool> DeleteAsync(DeleteRequest deleteCarOwnerRequest, CancellationToken cancellationToken)
        {
            try
            {
                return await Service.LicensePlateRecognition.DeleteCarOwnerAsync(deleteCarOwnerRequest, GetParameters(), cancellationToken).ConfigureAwait(false);
            }
            catch (HttpApiException e)
            {
                if (IsAuthenticationException(e))
                    await TryReconnectAsync(cancellationToken);
                return false;
            }
            catch (Exception)
            {
                // ignore
                return false;
            }
        }
    }

    /// <summary>
    /// Applies the owner uploader's add, edit and delete pattern to car brand models, with
    /// RequestParameters from GetParameters on each call.
    /// </summary>
    public class HttpModelUploader : UploaderBase, IHttpModelUploader
    {
        public HttpModelUploader([NotNull]AnalyticServiceHttp service, [NotNull] Uri uri) : base(service, uri)
        {
        }

        public async Task<CarBrandModel?> UploadAsync(AddCarModel addCarModel, CancellationToken cancellationToken)
        {
            try
            {
                return await Service.LicensePlateRecognition.AddCarModelAsync(addCarModel, GetParameters(), cancellationToken).ConfigureAwait(false);
            }
            catch (HttpApiException e)
            {
                // A login is attempted only for session-type errors; any other HttpApiException
                // goes straight to the null result.
                if (IsAuthenticationException(e))
                    await TryReconnectAsync(cancellationToken);
                return null;
            }
            catch (Exception)
            {
                // ignore
                return null;
            }
        }

        public async Task<CarBrandModel?> UpdateAsync(ModifyCarBrandModel carModel, CancellationToken cancellationToken)
        {
            try
            {
                return await Service.LicensePlateRecognition.EditCarModelAsync(carModel, GetParameters(), cancellationToken).ConfigureAwait(false);
            }
            catch (HttpApiException e)
            {
                if (IsAuthenticationException(e))
                    await TryReconnectAsync(cancellationToken);
                return null;
            }
            catch (Exception)
            {
                // ignore
                return null;
            }
        }

        public async Task<bool> DeleteAsync(DeleteRequest deleteCarModelRequest, CancellationToken cancellationToken)
        {
            try
            {
                return await Service.LicensePlateRecognition.DeleteModelAsync(deleteCarModelRequest, GetParameters(), cancellationToken).ConfigureAwait(false);
            }
            catch (HttpApiException e)
            {
                if (IsAuthenticationException(e))
                    await TryReconnectAsync(cancellationToken);
                return false;
            }
            catch (Exception)
            {
                // ignore
                return false;
            }
        }
    }

    /// <summary>
    /// Organization uploader. Its service calls take no RequestParameters, so the timeout and Uri
    /// held by UploaderBase are not passed with these requests.
    /// </summary>
    public class HttpCarOrganizationUploader : UploaderBase, IHttpCarOrganizationUploader
    {
        public HttpCarOrganizationUploader([NotNull]AnalyticServiceHttp service, [NotNull] Uri uri) : base(service, uri)
        {
        }
        public async Task<CarOrganization?> UploadAsync(AddCarOrganization carOrganization, CancellationToken cancellationToken)
        {
            try
            {
                return await Service.LicensePlateRecognition.AddCarOrganizationAsync(carOrganization, cancellationToken).ConfigureAwait(false);
            }
            catch (HttpApiException e)
            {
                // The reconnect still goes through Service.LoginAsync, the same path the other
                // uploaders use.
                if (IsAuthenticationException(e))
                    await TryReconnectAsync(cancellationToken);
                return null;
            }
            catch (Exception)
            {
                // ignore
                return null;
            }
        }

        public async Task<CarOrganization?> UpdateAsync(ModifyCarOrganization carOrganization, CancellationToken cancellationToken)
        {
            try
            {
                return await Service.LicensePlateRecognition.EditCarOrganizationAsync(carOrganization, cancellationToken).ConfigureAwait(false);
            }
            catch (HttpApiException e)
            {
                if (IsAuthenticationException(e))
                    await TryReconnectAsync(cancellationToken);
                return null;
            }
            catch (Exception)
            {
                // ignore
                return null;
            }
        }

        public async Task<bool> DeleteAsync(DeleteRequest carOrganization, CancellationToken cancellationToken)
        {
            try
            {
                // As in the other delete methods, false comes either from the server or from any
                // caught exception.
                return await Service.LicensePlateRecognition.DeleteCarOrganizationAsync(carOrganization, cancellationToken).ConfigureAwait(false);
            }
            catch (HttpApiException e)
            {
                if (IsAuthenticationException(e))
                    await TryReconnectAsync(cancellationToken);
                return false;
            }
            catch (Exception)
            {
                // ignore
                return false;
            }
        }
    }

    /// <summary>
    /// Group uploader, following the same add, edit and delete flow with parameters from
    /// GetParameters.
    /// </summary>
    public class HttpGroupUploader : UploaderBase, IHttpGroupUploader
    {
        public HttpGroupUploader([NotNull]AnalyticServiceHttp service, [NotNull] Uri uri) : base(service, uri)
        {
        }

        public async Task<CarGroup?> UploadAsync(AddCarGroup addCarGroup, CancellationToken cancellationToken)
        {
            try
            {
                return await Service.LicensePlateRecognition.AddCarGroupAsync(addCarGroup, GetParameters(), cancellationToken).ConfigureAwait(false);
            }
            catch (HttpApiException e)
            {
                // Session-type failures trigger the login before the null result; other errors
                // return null at once.
                if (IsAuthenticationException(e))
                    await TryReconnectAsync(cancellationToken);
                return null;
            }
            catch (Exception)
            {
                // ignore
                return null;
            }
        }

        public async Task<CarGroup?> UpdateAsync(ModifyCarGroup carGroup, CancellationToken cancellationToken)
        {
            try
            {
                return await Service.LicensePlateRecognition.EditCarGroupAsync(carGroup, GetParameters(), cancellationToken).ConfigureAwait(false);
            }
            catch (HttpApiException e)
            {
                if (IsAuthenticationException(e))
                    await TryReconnectAsync(cancellationToken);
                return null;
            }
            catch (Exception)
            {
                // ignore
                return null;
            }
        }

        public async Task<bool> DeleteAsync(DeleteRequest deleteCarGroupRequest, CancellationToken cancellationToken)
        {
            try
            {
                return await Service.LicensePlateRecognition.DeleteCarGroupAsync(deleteCarGroupRequest, GetParameters(), cancellationToken).ConfigureAwait(false);
            }
            catch (HttpApiException e)
            {
                if (IsAuthenticationException(e))
                    await TryReconnectAsync(cancellationToken);
                return false;
            }
            catch (Exception)
            {
                // ignore
                return false;
            }
        }
    }

    /// <summary>
    /// Color uploader, the last of the five, with the same flow and the same failure values.
    /// </summary>
    public class HttpColorUploader : UploaderBase, IHttpColorUploader
    {
        public HttpColorUploader([NotNull]AnalyticServiceHttp service, [NotNull] Uri uri) : base(service, uri)
        {
        }

        /// <summary>
        /// Returns the created color, or null once any exception has been caught and, for
        /// session-type errors, the login attempted.
        /// </summary>
        public async Task<CarColor?> UploadAsync(AddCarColor addCarModel, CancellationToken cancellationToken)
        {
            try
            {
                return await Service.LicensePlateRecognition.AddCarColorAsync(addCarModel, GetParameters(), cancellationToken).ConfigureAwait(false);
            }
            catch (HttpApiException e)
            {
                if (IsAuthenticationException(e))
                    await TryReconnectAsync(cancellationToken);
                return null;
            }
            catch (Exception)
            {
                // ignore
                return null;
            }
        }

        public async Task<CarColor?> UpdateAsync(ModifyCarColor carColor, CancellationToken cancellationToken)
        {
            try
            {
                return await Service.LicensePlateRecognition.EditCarColorAsync(carColor, GetParameters(), cancellationToken)
                    .ConfigureAwait(false);
            }
            catch (HttpApiException e)
            {
                if (IsAuthenticationException(e))
                    await TryReconnectAsync(cancellationToken);
                return null;
            }
            catch (Exception)
            {
                // ignore
                return null;
            }
        }

        /// <summary>
        /// Deletes a color. The result is false after any exception, preceded by a reconnect
        /// attempt when the error is session-related.
        /// </summary>
        public async Task<bool> DeleteAsync(DeleteRequest deleteCarColorRequest, CancellationToken cancellationToken)
        {
            try
            {
                return await Service.LicensePlateRecognition.DeleteCarColorAsync(deleteCarColorRequest, GetParameters(), cancellationToken).ConfigureAwait(false);
            }
            catch (HttpApiException e)
            {
                if (IsAuthenticationException(e))
                    await TryReconnectAsync(cancellationToken);
                return false;
            }
            catch (Exception)
            {
                // ignore
                return false;
            }
        }
    }
}
