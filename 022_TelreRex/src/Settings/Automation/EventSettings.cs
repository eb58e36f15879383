using System;
using TelreRex.Enterprise.Domain.Shared.Security;

namespace TelreRex.Settings.Automation
{
    /// <summary>
    /// События приводящего к запуску макросов.
    /// </summary>
    public abstract class EventSettings : NotifyObject, IEquatable<EventSettings>
    {
        private int _macrosID;
        private EventBehavior _behavior;

        /// <summary>
        /// Builds the server record. Each subclass chooses which of Address and Argument it fills.
        /// </summary>
        internal abstract AutomationEvent ToAutomationEvent();

        internal abstract EventSettings Clone();

        /// <summary>
        /// Возвращает или задает индентификатор макроса на который будет реагировать событие.
        /// </summary>
        public int MacrosID
        {
            get { return _macrosID; }
            set { SetProperty(ref _macrosID, value); }
        }

        /// <summary>
        /// Возвращает или задает параметр поведения события.
        /// </summary>
        public EventBehavior Behavior
        {
            get { return _behavior; }
            set { SetProperty(ref _behavior, value); }
        }

        /// <summary>
        /// Создает новый экзмепляр класса <see cref="EventSettings"/>.
        /// </summary>
        protected EventSettings(int macrosID, EventBehavior behavior)
        {
            MacrosID = macrosID;
            Behavior = behavior;
        }

        /// <summary>
        /// Определяет, является ли заданный объект <see cref="Object"/> равным текущему объекту <see cref="Object"/>.
        /// </summary>
        /// <param name="other">Объект <see cref="Object"/>, который нужно сравнить с текущим объектом.</param>
        /// <returns>Значение <see langword="true"/>, если указанный объект равен текущему объекту; в противном случае - <see langword="false"/>.</returns>
        public virtual bool Equals(EventSettings other)
        {
            // Only the macro id and behavior are compared here. Each subclass adds its own fields
            // and first checks the runtime type.
            return other != null && MacrosID == other.MacrosID && Behavior == other.Behavior;
        }
    }

    /// <summary>
    /// События камеры. 
    /// </summary>
    public class CameraEventSettings : EventSettings
    {
        private int _channelId;
        private CameraEventType _eventType;
        private bool _isStart;
        private CameraAnalyticsEventType _analyticsEventType;

        /// <summary>
        /// Возвразает или задает индентификатор потока с камеры.
        /// </summary>
        public int ChannelId
        {
            get { return _channelId; }
            set { SetProperty(ref _channelId, value); }
        }

        /// <summary>
        /// Возвразает или задает тип события камеры.
        /// </summary>
        public CameraEventType EventType
        {
            get { return _eventType; }
            set { SetProperty(ref _eventType, value); }
        }

        /// <summary>
        /// Возвразает или задает состояние события камеры.
        /// </summary>
        public bool IsStart
        {
            get { return _isStart; }
            set { SetProperty(ref _isStart, value); }
        }

        /// <summary>
        /// Возвразает или задает тип аналитического события камеры.
        /// </summary>
        public CameraAnalyticsEventType AnalyticsEventType
        {
            get { return _analyticsEventType; }
            set { SetProperty(ref _analyticsEventType, value); }
        }

        /// <summary>
        /// Создает новый экзмепляр класса <see cref="CameraEventSettings"/>.
        /// </summary>
        /// <param name="macrosID">Индентификатор макроса на который будет реагировать событие.</param>
        /// <param name="behavior">Параметр поведения события.</param>
        /// <param name="channelId">Индентификатор потока с камеры.</param>
        /// <param name="eventType">Тип события камеры.</param>
        /// <param name="analyticsEventType">Тип аналитического события камеры.</param>
        /// <param name="isStart">Состояние события камеры.</param>
        public CameraEventSettings(int macrosID, EventBehavior behavior, int channelId, CameraEventType eventType, CameraAnalyticsEventType analyticsEventType, bool isStart) : base(macrosID, behavior)
        {
            ChannelId = channelId;
            EventType = eventType;
            IsStart = isStart;
            AnalyticsEventType = analyticsEventType;
        }

        internal override EventSettings Clone()
        {
            return new CameraEventSettings(MacrosID, Behavior, ChannelId, EventType, AnalyticsEventType, IsStart);
        }

        /// <summary>
        /// Определяет, является ли заданный объект <see cref="Object"/> равным текущему объекту <see cref="Object"/>.
        /// </summary>
        /// <param name="other">Объект <see cref="Object"/>, который нужно сравнить с текущим объектом.</param>
        /// <returns>Значение <see langword="true"/>, если указанный объект равен текущему объекту; в противном случае — <see langword="false"/>.</returns>
        public override bool Equals(EventSettings other)
        {
            // A different subclass with the same macro id and behavior is never equal.
            return other is CameraEventSettings camSettings && Equals(camSettings);
        }

        /// <summary>
        /// Определяет, является ли заданный объект <see cref="Object"/> равным текущему объекту <see cref="Object"/>.
        /// </summary>
        /// <param name="other">Объект <see cref="Object"/>, который нужно сравнить с текущим объектом.</param>
        /// <returns>Значение <see langword="true"/>, если указанный объект равен текущему объекту; в противном случае — <see langword="false"/>.</returns>
        public bool Equals(CameraEventSettings other)
        {
            // base.Equals rejects null first, so other is not dereferenced when it is null.
            return base.Equals(other) && ChannelId == other.ChannelId && EventType == other.EventType && AnalyticsEventType == other.AnalyticsEventType && IsStart == other.IsStart;
        }

        internal override AutomationEvent ToAutomationEvent()
        {
            // Address carries the channel id.
            return new AutomationEvent
            {
                MacrosID = MacrosID,
                Behavior = Behavior,
                Address = ChannelId,
                EventType = Translate(EventType),
                Argument = CreateArgument(EventType, AnalyticsEventType, IsStart)
            };
        }

        internal static CameraEventSettings CreateFrom(AutomationEvent @event)
        {
            // The low 8 bits of the argument hold the analytics type, and the sign bit holds
            // IsStart. An Alarm event, written as 255, reads back with analytics value 255 and
            // IsStart false.
            return new CameraEventSettings(@event.MacrosID, @event.Behavior, @event.Address, Translate(@event.EventType), (CameraAnalyticsEventType)(@event.Argument & 255), (@event.Argument & int.MinValue) != 0);
        }

        private static CameraEventType Translate(EventType eventType)
        {
            switch (eventType)
            {
                case TelreRex.EventType.Alarm:
                    return CameraEventType.Alarm;
                case TelreRex.EventType.SignalLost:
                    return CameraEventType.SignalLost;
                case TelreRex.EventType.SignalRestore:
                    return CameraEventType.SignalResstore;
                case TelreRex.EventType.Analitics:
                    return CameraEventType.Analitics;
                // Server types not listed here, Motion included, read back as Alarm.
                default:
                    return CameraEventType.Alarm;
            }
        }

        private static EventType Translate(CameraEventType eventType)
        {
            switch (eventType)
            {
                case CameraEventType.Alarm:
                    return TelreRex.EventType.Alarm;
                case CameraEventType.SignalLost:
                    return TelreRex.EventType.SignalLost;
                case CameraEventType.SignalResstore:
                    return TelreRex.EventType.SignalRestore;
                case CameraEventType.Analitics:
                    return TelreRex.EventType.Analitics;
                // Camera types not listed here are written as Motion.
                default:
                    return TelreRex.EventType.Motion;
            }
        }

        private static int CreateArgument(CameraEventType eventType, CameraAnalyticsEventType analyticsEventType, bool isStart)
        {
            switch (eventType)
            {
                case CameraEventType.Alarm:
                    // Alarm always writes 255, and signal lost or restore write 0. The analytics
                    // type and IsStart are kept only for Analitics events.
                    return 255;
                case CameraEventType.SignalLost:
                case CameraEventType.SignalResstore:
                    return 0;
                case CameraEventType.Analitics:
                    // The analytics type is cut to 8 bits and IsStart sets the sign bit. Type 5
                    // with start gives 5 | int.MinValue, which is -2147483643, and without start
                    // it gives 5.
                    return isStart ? (int)analyticsEventType & 255 | int.MinValue : (int)analyticsEventType & 255;
                default:
                    return 0;
            }
        }
    }

    /// <summary>
    /// Периодическое событие.
    /// </summary>
    public class TimerEventSettings : EventSettings
    {
        private TimeSpan _time;
        private TimerEventPeriod _period;

        /// <summary>
        /// Возвразает или задает время в дне на котором производится реагирование события.
        /// </summary>
        public TimeSpan Time
        {
            get { return _time; }
            set { SetProperty(ref _time, value); }
        }

        /// <summary>
        /// Возвразает или задает время дня недели или ежедневный запуск события.
        /// </summary>
        public TimerEventPeriod Period
        {
            get { return _period; }
            set { SetProperty(ref _period, value); }
        }

        private const int SecondPerDay = 24 * 3600;

        /// <summary>
        /// Создает новый экзмепляр класса <see cref="TimerEventSettings" />.
        /// </summary>
        /// <param name="macrosID">Идентификация макроса на который будет реагировать событие.</param>
        /// <param name="behavior">Параметр поведения события.</param>
        /// <param name="time">Время в дне на котором производится реагирование события.</param>
        /// <param name="period">Время дня недели или ежедневный запуск события.</param>
        public TimerEventSettings(int macrosID, EventBehavior behavior, TimeSpan time, TimerEventPeriod period) : base(macrosID, behavior)
        {
            Time = time;
            Period = period;
        }

        internal override EventSettings Clone()
        {
            return new TimerEventSettings(MacrosID, Behavior, Time, Period);
        }

        /// <summary>
        /// Определяет, является ли заданный объект <see cref="Object"/> равным текущему объекту <see cref="Object"/>.
        /// </summary>
        /// <param name="other">Объект <see cref="Object"/>, который нужно сравнить с текущим объектом.</param>
        /// <returns>Значение <see langword="true"/>, если указанный объект равен текущему объекту; в противном случае — <see langword="false"/>.</returns>
        public override bool Equals(EventSettings other)
        {
            return other is TimerEventSettings timerSettings && Equals(timerSettings);
        }

        /// <summary>
        /// Определяет, является ли заданный объект <see cref="Object"/> равным текущему объекту <see cref="Object"/>.
        /// </summary>
        /// <param name="other">Объект <see cref="Object"/>, который нужно сравнить с текущим объектом.</param>
        /// <returns>Значение <see langword="true"/>, если указанный объект равен текущему объекту; в противном случае — <see langword="false"/>.</returns>
        public bool Equals(TimerEventSettings other)
        {
            return base.Equals(other) && Time == other.Time && Period == other.Period;
        }

        internal override AutomationEvent ToAutomationEvent()
        {
            // No Address is set; time and period both go into Argument.
            return new AutomationEvent
            {
                MacrosID = MacrosID,
                Behavior = Behavior,
                EventType = EventType.Timer,
                Argument = CreateArgument(Time, Period)
            };
        }

        internal static TimerEventSettings CreateFrom(AutomationEvent @event)
        {
            // Reverses CreateArgument: 203400 splits into 203400 % 86400 = 30600 s, which is
            // 08:30, and a period value of 203400 / 86400 = 2.
            return new TimerEventSettings(@event.MacrosID, @event.Behavior, TimeSpan.FromSeconds(@event.Argument % 86400), ToPeriod(@event.Argument / 86400));
        }

        private static int CreateArgument(TimeSpan time, TimerEventPeriod period)
        {
            // Stores seconds within the day plus the period value times 86400. 08:30 with
            // (int)period 2 gives 30600 + 2 * 86400 = 203400. A time of a day or more wraps, so 25
            // h is stored as 1 h. The period wraps modulo the number of TimerEventPeriod names.
            // The % and * operators bind before +.
            return (int)time.TotalSeconds % 86400 + (int)period % Enum.GetNames(typeof(TimerEventPeriod)).Length * 86400;
        }

        private static TimerEventPeriod ToPeriod(int value)
        {
            // 0 means every day, and 1 to 7 run Sunday to Saturday. Any other quotient falls back
            // to every day.
            switch (value)
            {
                case 0:
                    return TimerEventPeriod.EachDay;
                case 1:
                    return TimerEventPeriod.Sunday;
                case 2:
                    return TimerEventPeriod.Monday;
                case 3:
                    return TimerEventPeriod.Tuesday;
                case 4:
                    return TimerEventPeriod.Wednesday;
                case 5:
                    return TimerEventPeriod.Thursday;
                case 6:
                    return TimerEventPeriod.Friday;
                case 7:
                    return TimerEventPeriod.Saturday;
                default:
                    return TimerEventPeriod.EachDay;
            }
        }
    }

    /// <summary>
    /// Пользовательское событие.
    /// </summary>
    public class UserEventSettings : EventSettings
    {
        private int _id;
        private AccessLevel _accessLevel;

        /// <summary>
        /// Возвращает или задает идентификатор пользовательского события.
        /// </summary>
        public int Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }

        /// <summary>
        /// Возвращает или задает набор прав для пользователя.
        /// </summary>
        public AccessLevel AccessLevel
        {
            get { return _accessLevel; }
            set { SetProperty(ref _accessLevel, value); }
        }

        /// <summary>
        /// Создает новый экзмепляр класса <see cref="UserEventSettings" />.
        /// </summary>
        /// <param name="macrosID">Идентификатор макроса на который будет реагировать событие.</param>
        /// <param name="behavior">Параметр поведения события.</param>
        /// <param name="id">Идентификатор пользовательского события.</param>
        /// <param name="accessLevel">Набор прав для пользователя.</param>
        public UserEventSettings(int macrosID, EventBehavior behavior, int id, AccessLevel accessLevel) : base(macrosID, behavior)
        {
            Id = id;
            AccessLevel = accessLevel;
        }

        internal override EventSettings Clone()
        {
            return new UserEventSettings(MacrosID, Behavior, Id, AccessLevel);
        }

        /// <summary>
        /// Определяет, является ли заданный объект <see cref="Object"/> равным текущему объекту <see cref="Object"/>.
        /// </summary>
        /// <param name="other">Объект <see cref="Object"/>, который нужно сравнить с текущим объектом.</param>
        /// <returns>Значение <see langword="true"/>, если указанный объект равен текущему объекту; в противном случае — <see langword="false"/>.</returns>
        public override bool Equals(EventSettings other)
        {
            return other is UserEventSettings userSettings && Equals(userSettings);
        }

        /// <summary>
        /// Определяет, является ли заданный объект <see cref="Object"/> равным текущему объекту <see cref="Object"/>.
        /// </summary>
        /// <param name="other">Объект <see cref="Object"/>, который нужно сравнить с текущим объектом.</param>
        /// <returns>Значение <see langword="true"/>, если указанный объект равен текущему объекту; в противном случае — <see langword="false"/>.</returns>
        public bool Equals(UserEventSettings other)
        {
            return base.Equals(other) && Id == other.Id && AccessLevel == other.AccessLevel;
        }

        internal override AutomationEvent ToAutomationEvent()
        {
            // The user event id travels in Argument, and the access level is converted to the
            // server's form. CreateFrom reverses both.
            return new AutomationEvent
            {
                MacrosID = MacrosID,
                Behavior = Behavior,
                EventType = EventType.User,
                Argument = Id,
                Access = AccessLevel.ToServerValue()
            };
        }

        internal static UserEventSettings CreateFrom(AutomationEvent @event)
        {
            return new UserEventSettings(@event.MacrosID, @event.Behavior, @event.Argument, new AccessLevel(@event.Access));
        }
    }

    /// <summary>
    /// Событие  выхода камеры.
    /// </summary>
    public class CameraPinEventSettings : EventSettings
    {
        private int _channelId;
        private int _pinIndex;
        private bool _isShorted;

        /// <summary>
        /// Возвращает или задает идентификатор потока с камеры.
        /// </summary>
        public int ChannelId
        {
            get { return _channelId; }
            set { SetProperty(ref _channelId, value); }
        }

        /// <summary>
        /// Возвращает или задает индентификатор выхода камеры.
        /// </summary>
        public int PinIndex
        {
            get { return _pinIndex; }
            set { SetProperty(ref _pinIndex, value); }
        }

        /// <summary>
        /// Возвращает или задает состояние выхода камеры.
        /// </summary>
        public bool IsShorted
        {
            get { return _isShorted; }
            set { SetProperty(ref _isShorted, value); }
        }

        /// <summary>
        /// Создает новый экзмепляр класса <see cref="CameraPinEventSettings" />.
        /// </summary>
        /// <param name="macrosID">Идентификатор макроса на который будет реагировать событие.</param>
        /// <param name="behavior">Параметр поведения события.</param>
        /// <param name="channelId">Идентификатор потока с камеры.</param>
        /// <param name="pinIndex">Индентификатор выхода камеры.</param>
        /// <param name="isShorted">Состояние выхода камеры.</param>
        public CameraPinEventSettings(int macrosID, EventBehavior behavior, int channelId, int pinIndex, bool isShorted) : base(macrosID, behavior)
        {
            ChannelId = channelId;
            PinIndex = pinIndex;
            IsShorted = isShorted;
        }

        internal override EventSettings Clone()
        {
            return new CameraPinEventSettings(MacrosID, Behavior, ChannelId, PinIndex, IsShorted);
        }

        /// <summary>
        /// Определяет, является ли заданный объект <see cref="Object"/> равным текущему объекту <see cref="Object"/>.
        /// </summary>
        /// <param name="other">Объект <see cref="Object"/>, который нужно сравнить с текущим объектом.</param>
        /// <returns>Значение <see langword="true"/>, если указанный объект равен текущему объекту; в противном случае — <see langword="false"/>.</returns>
        public override bool Equals(EventSettings other)
        {
            return other is CameraPinEventSettings camPinSettings && Equals(camPinSettings);
        }

        /// <summary>
        /// Определяет, является ли заданный объект <see cref="Object"/> равным текущему объекту <see cref="Object"/>.
        /// </summary>
        /// <param name="other">Объект <see cref="Object"/>, который нужно сравнить с текущим объектом.</param>
        /// <returns>Значение <see langword="true"/>, если указанный объект равен текущему объекту; в противном случае — <see langword="false"/>.</returns>
        public bool Equals(CameraPinEventSettings other)
        {
            return base.Equals(other) && ChannelId == other.ChannelId && PinIndex == other.PinIndex && IsShorted == other.IsShorted;
        }

        internal override AutomationEvent ToAutomationEvent()
        {
            // Writes a single pin. Several pins of one channel can share one server event through
            // CompositeWith.
            return new AutomationEvent
            {
                MacrosID = MacrosID,
                Behavior = Behavior,
                EventType = EventType.IPCamGPIO,
                Address = ChannelId,
                Argument = CreateArgument(PinIndex, IsShorted)
            };
        }

        /// <summary>
        /// True when this pin can be merged into composite. Type, channel, macro and behavior must
        /// all match, and the pin must be either unused there or already set to the same state.
        /// </summary>
        internal bool CanCompositeWith(AutomationEvent composite)
        {
            if (composite.EventType != EventType.IPCamGPIO || composite.Address != ChannelId ||
                composite.MacrosID != MacrosID || composite.Behavior != Behavior)
            {
                return false;
            }

            // The source bit marks whether the pin is used at all.
            if ((composite.Argument & GetSourceMask(PinIndex)) == 0)
            {
                // старый выход не был задействован - скорее всего он не настроен, игнорируем его
                return true;
            }

            // A used pin merges only when its stored state matches, so one event never asks for
            // the same pin both shorted and open.
            bool shorted = (composite.Argument & GetStateMask(PinIndex)) != 0;
            return shorted == IsShorted;
        }

        internal static CameraPinEventSettings CreateFrom(AutomationEvent @event, int index)
        {
            // Reads one pin's state out of a possibly combined argument. The source bit is not
            // checked here.
            return new CameraPinEventSettings(@event.MacrosID, @event.Behavior, @event.Address, index, (@event.Argument & GetStateMask(index)) != 0);
        }

        /// <summary>
        /// Pin 2 open gives 1 &lt;&lt; 10 = 1024, and pin 2 shorted adds 1 &lt;&lt; 2 to give 1028.
        /// </summary>
        private static int CreateArgument(int pinIndex, bool isShorted)
        {
            if (!isShorted)
            {
                return GetSourceMask(pinIndex);
            }
            return GetSourceMask(pinIndex) | GetStateMask(pinIndex);
        }

        /// <summary>
        /// Source bits: pins 0 to 7 use bits 8 to 15, and pins from 8 on use bits 24 and up. +
        /// binds tighter than &lt;&lt;, so this is 1 &lt;&lt; (8 + index), and pin 9 gives 1
        /// &lt;&lt; 25.
        /// </summary>
        internal static int GetSourceMask(int index)
        {
            if (index <= 7)
            {
                return 1 << 8 + index;
            }
            return 1 << 24 + (index - 8);
        }

        /// <summary>
        /// State bits: pins 0 to 7 use bits 0 to 7, and pins from 8 on use bits 16 and up. Pin 9
        /// gives 1 &lt;&lt; 17.
        /// </summary>
        internal static int GetStateMask(int index)
        {
            if (index <= 7)
            {
                return 1 << index;
            }
            return 1 << 16 + (index - 8);
        }

        /// <summary>
        /// Changes the given event in place. It marks the pin used and sets or clears its state
        /// bit, leaving the other pins' bits as they are.
        /// </summary>
        internal void CompositeWith(AutomationEvent automationEvent)
        {
            automationEvent.Argument |= GetSourceMask(PinIndex);
            if (IsShorted)
            {
                automationEvent.Argument |= GetStateMask(PinIndex);
            }
            else
            {
                automationEvent.Argument &= ~GetStateMask(PinIndex);
            }
        }
    }
}
