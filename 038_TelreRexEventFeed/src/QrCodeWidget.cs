/*
 * QR-code variant of the number widget that adds two persisted flags and keeps EventTypes in step
 * with the verification mode. EventTypes is not serialized, so it is built from the basic types in
 * the constructor and rebuilt in OnDeserialized from the restored IsQrVerificationMode. Changing
 * the mode afterwards refills the same collection through UpdateEventTypesByMode.
 */
using System;
using System.Collections.Generic;
using GongSolutions.Wpf.DragDrop;
using TelreRex.Client;
using TelreRex.Client.Controls;
using TelreRex.Client.SDK;
using TelreRex.EventFeed.ViewModels;
using TelreRex.UICommon.Controls;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using TelreRex.Client.ViewModels;
using Catel.Collections;

namespace TelreRex.EventFeed
{
    [DataContract(Namespace = "", Name = "QrCodeWidget")]
    public class QrCodeWidget : NumberWidget
    {
        #region Fields

        private WidgetDescriptor _descriptor = new QrCodeWidgetDescriptor();

        [DataMember(Name = "OnlyAlarmCodes")] private bool _onlyAlarmCodes;

        [DataMember(Name = "IsQrVerificationMode")]
        private bool _isQrVerificationMode;

        #endregion

        #region Properties

        public override WidgetDescriptor Descriptor => _descriptor;

        public bool OnlyAlarmCodes
        {
            get { return _onlyAlarmCodes; }
            set { SetProperty(ref _onlyAlarmCodes, value, nameof(OnlyAlarmCodes)); }
        }

        /// <summary>
        /// Builds a new array on every access, so the returned sequence is never shared with
        /// EventTypes.
        /// </summary>
        private IEnumerable<Type> BasicEventTypes => new Type[]
        {
            typeof(CodeAlarmEvent),
            typeof(CodeRecognizedEvent),
            typeof(CodeUnrecognizedEvent),
            typeof(CodeNotFoundEvent)
        };

        private IEnumerable<Type> VerificationEventTypes => new Type[]
        {
            typeof (QrVerificationAlarmEvent),
            typeof (QrVerificationRecognizedEvent),
            typeof (QrVerificationUnrecognizedEvent)
        };

        public bool IsQrVerificationMode
        {
            get => _isQrVerificationMode;
            set
            {
                // The list is refilled only when SetProperty reports a change, so setting the same
                // mode again leaves it untouched.
                if (SetProperty(ref _isQrVerificationMode, value, nameof(IsQrVerificationMode)))
                {
                    UpdateEventTypesByMode(EventTypes, IsQrVerificationMode);
                }
            }
        }

        #endregion

        public QrCodeWidget()
        {
            // Starts in basic mode, matching the false default of _isQrVerificationMode.
            EventTypes = new ObservableCollection<Type>(BasicEventTypes);

            MaxEventCount = 50;
            EventImageSize = 200;
            MaxFaceTrackCount = 5;
            LeftLength = 1;
            RightLength = 1;

            Columns = new ObservableCollection<ColumnSetting>();
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // The descriptor and the checks below repeat the base recovery, because the field
            // initializer and constructor may not have run for the restored object.
            _descriptor = new QrCodeWidgetDescriptor();

            if (Columns == null)
            {
                Columns = new ObservableCollection<ColumnSetting>();
            }

            if (LeftLength < 1) { LeftLength = 1; }
            if (RightLength < 1) { RightLength = 1; }
            if (MaxEventCount <= 0) { MaxEventCount = 50; }
            if (EventImageSize <= 0) { EventImageSize = 200; }
            if (MaxFaceTrackCount <= 0) { MaxFaceTrackCount = 5; }
            if (double.IsNaN(DeviceListWidth) || Math.Abs(DeviceListWidth) < double.Epsilon) { DeviceListWidth = 300; }

            // A fresh collection is needed because EventTypes is not serialized and may be null
            // here. The restored mode then selects its types; for example, true gives the three
            // QrVerification types.
            EventTypes = new ObservableCollection<Type>();
            UpdateEventTypesByMode(EventTypes, IsQrVerificationMode);
        }

        public override bool CanAddEvent(AnalyticsEvent ev)
        {
            // Consults neither IsQrVerificationMode nor OnlyAlarmCodes, so code and verification
            // events both pass in either mode.
            return ev is CodeRecognitionEvent || 
                   ev is CodeAlarmEvent || 
                   ev is QrVerificationAlarmEvent || 
                   ev is QrVerificationEvent;
        }

        private void UpdateEventTypesByMode(ICollection<Type> eventTypes, bool isQrVerificationMode)
        {
            void FillCollection(IEnumerable<Type> source, ICollection<Type> target)
            {
                // Clears and refills in place so observers of the existing ObservableCollection
                // see the switch. For example, going from basic to verification replaces four
                // types with three.
                target.Clear();

                foreach (var evType in source)
                {
                    target.Add(evType);
                }
            }
            
            FillCollection(isQrVerificationMode ? VerificationEventTypes : BasicEventTypes, eventTypes);
        }
    }
}
