/*
 * Turns any exception into an `AnalyticsException` carrying a user-facing Russian message. Known
 * SDK exception types map to fixed texts, and anything else keeps its own message. The original
 * exception is kept as the inner exception, except for a canceled timeout.
 */
using System;
using System.Net;
using TelreRex.Client.SDK;
using TelreRex.Analytics.SDK.Http;

namespace TelreRex.AnalyticsServer.Reports
{
    public static class AnalyticsExceptionEx
    {
        /// <summary>
        /// `canceled` only changes the outcome for `HttpTimeoutException`. For every other type it
        /// is ignored.
        /// </summary>
        public static AnalyticsException WrapException(this Exception ex, bool canceled = false)
        {
            switch (ex)
            {
                case HttpSendErrorException httpSendErrorException:
                    // Only a Forbidden status gets its own message. Every other HTTP status code
                    // gets the generic retry message.
                    if (httpSendErrorException.StatusCode == HttpStatusCode.Forbidden)
                    {
                        return new AnalyticsException("Функция недоступна", httpSendErrorException);
                    }

                    return new AnalyticsException("Произошла непредвиденная ошибка. Попробуйте еще раз.", ex);
                case ConnectFailureException _:
                    return new AnalyticsException("Не установлено соединение с сервером", ex);
                case UnauthorizedAccessException _:
                case NotAuthException _:
                    return new AnalyticsException("Нет доступа", ex);
                case PersonAlreadyExistException _:
                    return new AnalyticsException("Персона уже добавлена", ex);
                case InvalidPhotoDataException _:
                    return new AnalyticsException("На фото не обнаружено лицо", ex);
                case TooManyFacesException _:
                    return new AnalyticsException("На фото более одного лица", ex);
                case CarAlreadyInParkingException _:
                    return new AnalyticsException("Автомобиль уже на парковке", ex);
                // When the caller canceled the operation, the timeout becomes a cancellation. The
                // inner exception is then a fresh `OperationCanceledException`, and the timeout is
                // dropped. Otherwise the result is `ServerHttpTimeOutException`, which must derive
                // from `AnalyticsException` to be returned here.
                case HttpTimeoutException _:
                    return canceled 
                        ? new AnalyticsException("Операция была отменена", new OperationCanceledException()) 
                        : new ServerHttpTimeOutException("Сервер не отвечает", ex);
                case ReportLicenseMissException _:
                    return new AnalyticsException("Отсутствует лицензия! Для запуска отчёта требуется приобрести лицензию \"Подсчёт уникальных посетителей\".", ex);
                // The fallback reuses the original exception's message text as the user-facing
                // message.
                default:
                    return new AnalyticsException(ex.Message, ex);
            }
        }
    }
}
