/*
 * Alarm raised from a QR verification event. It holds the verification data, which may be null,
 * and a separate verification status.
 */
using System;
using JetBrains.Annotations;

namespace TelreRex.Analytics.Core
{
    public class QrVerificationAlarmEvent : AlarmEventBase
    {
        /// <summary>
        /// Casts the base cause event back to QrVerificationEvent, the type the constructor
        /// requires; any other type would throw.
        /// </summary>
        public new QrVerificationEvent CauseEvent => (QrVerificationEvent) base.CauseEvent;

	    [CanBeNull]
	    public QrVerificationData QrVerificationData { get; }

	    public QrVerificationStatus QrVerificationStatus { get; }

        public QrVerificationAlarmEvent(AlarmConditionDescription alarmCondition, DateTime timestamp, QrVerificationEvent causeEvent, [CanBeNull] QrVerificationData qrVerificationData, QrVerificationStatus qrVerificationStatus, int channelID) 
		    : base(
			    alarmCondition: alarmCondition, 
			    timestamp: timestamp,
			    causeEvent: causeEvent, 
			    channelID: channelID)
        {
            QrVerificationData = qrVerificationData;
            QrVerificationStatus = qrVerificationStatus;
        }
    }
}
