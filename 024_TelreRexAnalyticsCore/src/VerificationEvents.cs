/*
 * Notify and object events for QR and passport verification. Start events carry no data, while
 * result events add a recognized flag plus the decoded text or number.
 */
#pragma warning disable CS8618

namespace TelreRex.Analytics.Core
{
    #region Common
    public abstract class VerificationNotifyEvent : NotifyEvent
    {
    }

    public abstract class VerificationStartEvent : VerificationNotifyEvent
    {
    }

    public abstract class ObjectVerificationEvent : ObjectRelatedEvent
    {
        public bool Recognized { get; set; }

    }

    #endregion

    #region QR
    public class QrVerificationStartEvent : VerificationStartEvent
    {
    }

    public class QrVerificationEvent : ObjectVerificationEvent
    {
        /// <summary>
        /// This string is non-nullable but has no initializer, so it holds null until assigned.
        /// </summary>
        public string Text { get; set; }
    }

    #endregion

    #region Passport 

    public class PassportVerificationStartEvent : VerificationStartEvent
    {
    }

    public class PassportVerificationEvent : ObjectVerificationEvent
    {
        public string Number { get; set; }
    }

    #endregion

}
