/*
 * Defines the status objects reported for uploads, reconnects, deletions and restores, each
 * exposing a Russian user-facing Message. StatusFactory hands out one shared instance per upload
 * state. Successful reconnects carry fixed text, while failed reconnects and every delete or
 * restore status take their text from whoever creates them.
 */
using System;

namespace ConfigGUI.ViewModel
{
    public class StatusFactory
    {
        /// <summary>
        /// Each instance is created once and shared. Because Message, AddedPerson and Exception are
        /// settable, a value written through one holder is seen by every other.
        /// </summary>
        public static IUploadStatus ProcessStatus { get; } = new ProcessStatus();
        public static IUploadStatus WaitStatus { get; } = new WaitStatus();
        public static IUploadStatus SuccessStatus { get; } = new SuccessStatus();
        public static IUploadStatus FailStatus { get; } = new FailStatus();
        public static IUploadStatus CancelledStatus { get; } = new CancelledStatus();
    }

    public class SuccessReconnectStatus : IReconnectStatus
    {
        public string Message { get; } = "Переподключение завершено успешно";
        public bool Success { get; } = true;
    }

    public class FailReconnectStatus : IReconnectStatus
    {
        /// <summary>
        /// Success is fixed at false, and the text comes entirely from the caller.
        /// </summary>
        public FailReconnectStatus(string message)
        {
            Message = message;
            Success = false;
        }

        public string Message { get; }
        public bool Success { get; }
    }

    /// <summary>
    /// Статус загрузки
    /// </summary>
    public class BaseStatus : IUploadStatus
    {
        /// <summary>
        /// The setter lets subclasses assign their default text in constructors, and callers can
        /// overwrite it later.
        /// </summary>
        public string Message { get; set; }
    }

    public class ProcessStatus : BaseStatus
    {
        public ProcessStatus() => Message = "В процессе";
    }

    public class SuccessStatus : BaseStatus
    {
        public SuccessStatus() => Message = "Успешно";

        /// <summary>
        /// Set by the caller after construction and null until then.
        /// </summary>
        public TelreRex.Analytics.SDK.PersonData AddedPerson { get; set; }
    }

    public class FailStatus : BaseStatus
    {
        public FailStatus() => Message = "Ошибка";

        /// <summary>
        /// Null unless the reporter stores the failure here.
        /// </summary>
        public Exception Exception { get; set; }
    }

    public class WaitStatus : BaseStatus
    {
        public WaitStatus() => Message = "Ожидание";
    }

    public class CancelledStatus : BaseStatus
    {
        public CancelledStatus() => Message = "Отменено";
    }

    /// <summary>
    /// Delete and restore statuses have no default text, so Message stays null until the creator
    /// sets it.
    /// </summary>
    public class SuccessDeleteStatus : IDeleteStatus
    {
        public string Message { get; set; }
    }

    public class FailDeleteStatus : IDeleteStatus
    {
        public string Message { get; set; }
    }

    public class SuccessRestoreStatus : IRestoreStatus
    {
        public string Message { get; set; }
    }

    public class FailRestoreStatus : IRestoreStatus
    {
        public string Message { get; set; }
    }
}
