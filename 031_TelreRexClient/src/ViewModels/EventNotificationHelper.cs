/*
 * Converts a hub event notification into an AcceptEventHistoryAction by matching its concrete
 * type. A notification that carries an operator supplies that operator's user name, its time stamp
 * and, where it has one, the operator comment. Escalated and expired notifications have no
 * operator, so they get an empty name and comment. Any other notification type yields null, so
 * callers must handle a null result.
 */
using TelreRex;
using TelreRex.Client.ViewModels;
using static TelreRex.Enterprise.SDK.API.EventsHandlingHub;
using JetBrains.Annotations;
namespace TelreRex.Client.ViewModels
{
    public static class EventNotificationHelper
    {
        public static AcceptEventHistoryAction ToHistoryAction(this EventNotification notification)
        {
            // Cases are tested from top to bottom, and the first type match wins.
            switch ( notification )
            {
                case TelreRex.Enterprise.SDK.API.EventsHandlingHub.CapturedEventNotification capturedNotification:
                    // Captured passes no comment, and the constructor substitutes the fixed
                    // Captured text in any case.
                    return new AcceptEventHistoryAction(  StateOfAcceptEvent.Captured,
                    capturedNotification.Operator.UserName.Name,
                    capturedNotification.TimeStamp, null);

                case TelreRex.Enterprise.SDK.API.EventsHandlingHub.ReleasedEventNotification releasedNotification:
                    return new AcceptEventHistoryAction(  StateOfAcceptEvent.Released,
                    releasedNotification.Operator.UserName.Name,
                    releasedNotification.TimeStamp, releasedNotification.OperatorComment );

                // Processing is the one state whose operator comment reaches the history row,
                // because StateDescriptionHelper returns that comment unchanged.
                case TelreRex.Enterprise.SDK.API.EventsHandlingHub.ProcessingEventNotification processingNotification:
                    return new AcceptEventHistoryAction(  StateOfAcceptEvent.Processing,
                    processingNotification.Operator.UserName.Name,
                    processingNotification.TimeStamp, processingNotification.OperatorComment);

                // Escalated and expired steps get empty strings, not null, for both operator and
                // comment.
                case  EscalatedEventNotification escalatedNotification:
                    return new AcceptEventHistoryAction(  StateOfAcceptEvent.Escalated,
                    "",
                    escalatedNotification.TimeStamp, "" );

                case ExpiredEventNotification expiredNotification:
                    return new AcceptEventHistoryAction(  StateOfAcceptEvent.Expired,
                    "" ,
                    expiredNotification.TimeStamp, "");

                case EventMarkedAsFalseNotification falseNotification:
                    return new AcceptEventHistoryAction(  StateOfAcceptEvent.MarkedFalse,
                    falseNotification.Operator.UserName.Name,
                    falseNotification.TimeStamp, falseNotification.OperatorComment );

                case EventMarkedAsDoubleNotification doubleNotification:
                    return new AcceptEventHistoryAction(  StateOfAcceptEvent.MarkedDouble,
                    doubleNotification.Operator.UserName.Name,
                    doubleNotification.TimeStamp, doubleNotification.OperatorComment );

                case HandledEventNotification handledNotification:
                    return new AcceptEventHistoryAction(  StateOfAcceptEvent.Handled,
                    handledNotification.Operator.UserName.Name, 
                    handledNotification.TimeStamp,  handledNotification.OperatorComment );


                default:
                    break;
            }

            return null;
        }
    }
}
