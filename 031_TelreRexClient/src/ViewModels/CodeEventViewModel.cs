using System;
using System.Threading.Tasks;
using TelreRex.Client.Models.Analytics;
using TelreRex.Client.SDK;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// A code or QR verification event: the recognized text as Number, the dictionary record of
    /// the code, the alarm raised by it and, for QR verification, the verification status.
    /// </summary>
    public class CodeEventViewModel : TextEventViewModel
    {
        private CodeInfoViewModel _codeInfo;
        private CodeAlarmViewModel _alarmData;
        private QrVerificationStatus _verificationStatus;

        public CodeEventViewModel(AnalyticsEvent @event, MeasurementUnitsSettings unitsSettings, int confidence)
            : base(@event, unitsSettings, confidence)
        {
        }

        /// <summary>
        /// The recognized text; null for an unrecognized code.
        /// </summary>
        public override string Number => (Event as IRecognizedEvent)?.Text;

        public CodeInfoViewModel CodeInfo
        {
            get => _codeInfo;
            private set => SetProperty(ref _codeInfo, value);
        }

        public CodeAlarmViewModel AlarmData
        {
            get => _alarmData;
            private set => SetProperty(ref _alarmData, value);
        }

        public QrVerificationStatus VerificationStatus
        {
            get => _verificationStatus;
            private set => SetProperty(ref _verificationStatus, value);
        }

        public void SetVerificationStatus(QrVerificationStatus status)
        {
            VerificationStatus = status;
        }

        /// <summary>
        /// Looks the recognized code up in the code dictionary; other events have none.
        /// </summary>
        public async Task GetCodeInfo(IAnalyticsEventsFactory analyticsEventsFactory)
        {
            if (analyticsEventsFactory == null)
                throw new ArgumentNullException(nameof(analyticsEventsFactory));

            if (Event is CodeRecognizedEvent codeEvent)
                CodeInfo = await analyticsEventsFactory.CreateCodeInfoAsync(codeEvent).ConfigureAwait(false);
        }

        /// <summary>
        /// Takes an alarm caused by this event: a code alarm becomes AlarmData, a QR verification
        /// alarm sets the verification status. Alarms of other events are ignored.
        /// </summary>
        public async Task AddAlarmDataAsync(AlarmEvent alarmEvent, IAnalyticsEventsFactory analyticsEventsFactory)
        {
            if (alarmEvent?.CauseEventID != ID)
                return;

            switch (alarmEvent)
            {
                case CodeAlarmEvent codeAlarmEvent:
                    AlarmData = await analyticsEventsFactory.CreateCodeAlarmViewModelAsync(codeAlarmEvent).ConfigureAwait(false);
                    break;
                case QrVerificationAlarmEvent qrAlarmEvent:
                    SetVerificationStatus(qrAlarmEvent.Status);
                    break;
            }
        }

        public override void Accept(IEventVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
