using System;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;

namespace ConfigGUI.ViewModel.Base
{
    /// <summary>
    /// Adds, edits, deletes and restores persons of the face database. Failures come back as a
    /// status, as for the other uploaders, with one login attempt for connection or login errors.
    /// </summary>
    public class HttpPersonUploader : UploaderBase, IPersonUploader
    {
        public HttpPersonUploader([NotNull] AnalyticServiceHttp service, [NotNull] Uri uri) : base(service, uri)
        {
        }

        public async Task<IUploadStatus> UploadAsync(PersonData person, CancellationToken cancellationToken)
        {
            try
            {
                var added = await Service.FaceRecognition.AddPersonAsync(person, GetParameters(), cancellationToken).ConfigureAwait(false);
                return new SuccessStatus { AddedPerson = added };
            }
            catch (Exception ex)
            {
                return await FailAsync(ex, cancellationToken);
            }
        }

        public async Task<IUploadStatus> EditAsync(PersonData person, CancellationToken cancellationToken, bool withPhoto = false)
        {
            try
            {
                var edited = await Service.FaceRecognition.EditPersonAsync(person, GetParameters(), cancellationToken, withPhoto).ConfigureAwait(false);
                return new SuccessStatus { AddedPerson = edited };
            }
            catch (Exception ex)
            {
                return await FailAsync(ex, cancellationToken);
            }
        }

        public async Task<IDeleteStatus> DeleteAsync(PersonData request, CancellationToken cancellationToken)
        {
            try
            {
                var modifyRequest = new ModifyObjectRequest { ObjectID = request.PersonID };
                if (await Service.FaceRecognition.DeletePersonAsync(modifyRequest, GetParameters(), cancellationToken).ConfigureAwait(false))
                    return new SuccessDeleteStatus { Message = "Удалено" };
                return new FailDeleteStatus { Message = "Сервер не удалил персону" };
            }
            catch (Exception ex)
            {
                await FailAsync(ex, cancellationToken);
                return new FailDeleteStatus { Message = HttpHelper.RecognizeConnectError(ex) };
            }
        }

        public async Task<IRestoreStatus> RestoreAsync(PersonData request, CancellationToken cancellationToken)
        {
            try
            {
                var modifyRequest = new ModifyObjectRequest { ObjectID = request.PersonID };
                if (await Service.FaceRecognition.RestorePersonAsync(modifyRequest, GetParameters(), cancellationToken).ConfigureAwait(false))
                    return new SuccessRestoreStatus { Message = "Восстановлено" };
                return new FailRestoreStatus { Message = "Сервер не восстановил персону" };
            }
            catch (Exception ex)
            {
                await FailAsync(ex, cancellationToken);
                return new FailRestoreStatus { Message = HttpHelper.RecognizeConnectError(ex) };
            }
        }

        private async Task<FailStatus> FailAsync(Exception ex, CancellationToken cancellationToken)
        {
            if (ex is HttpApiException apiException && IsAuthenticationException(apiException))
                await TryReconnectAsync(cancellationToken);
            return new FailStatus { Exception = ex };
        }
    }
}
