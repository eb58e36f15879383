using TelreRex.Utils;

namespace TelreRex
{
    /// <summary>
    /// Pin counts and the two 32-entry pin arrays as read from the server.
    /// </summary>
    internal class GpioProperties : NotifyObject
    {
        private int _numInPins;
        private int _numOutPins;

        /*
         * 0 - пин не задействован
         * 1 - пин активен (замкнут на землю)
         * 
         * Из них формируется одно (ubyte ioConfig) поле данных 32 бита.
         * Описание зоны аналогично описанию выходов.
         * 
         * Зоны и выходы считываются с сервера одновременно.
         */

        /// <summary>
        /// Число устройств, подключенных ко 2-му логу сервера
        /// (для адамов - максимальное количество входов; для камер - фактически подключенное)
        /// </summary>
        [ServerSetting("numinpins")]
        public int NumInPins
        {
            get => _numInPins;
            private set => SetProperty(ref _numInPins, value, nameof(NumInPins));
        }

        /// <summary>
        /// Число устройств, подключенных к 3-му логу сервера
        /// (для адамов - максимальное количество выходов; для камер - фактически подключенное)
        /// </summary>
        [ServerSetting("numoutpins")]
        public int NumOutPins
        {
            get => _numOutPins;
            private set => SetProperty(ref _numOutPins, value, nameof(NumOutPins));
        }

        internal void ProcessSignal(ChannelIOSignal gpioSignal)
        {
            ProcessSignal(gpioSignal.InputsState, gpioSignal.InputsChangeMask, InPins);
            ProcessSignal(gpioSignal.OutputsState, gpioSignal.OutputsChangeMask, OutPins);
        }

        /// <summary>
        /// Bit i of changeMask marks pin i as changed and bit i of state gives its level. Pins
        /// whose state is still unknown take the level even if unchanged. A state of -1 sets them
        /// back to unknown. Example: state 0b101 and mask 0b001 turn on pin 0 only, plus any pins
        /// still unknown.
        /// </summary>
        private static void ProcessSignal(int state, int changeMask, PinProperties[] pins)
        {
            for (int i = 0; i < pins.Length; i++)
            {
                PinProperties inPin = pins[i];
                // The shift covers all 32 pins; at i = 31 it sets the sign bit, which still tests
                // correctly.
                int maskBit = 1 << i;
                bool isTouched = (maskBit & changeMask) != 0;
                if (inPin.State == null || isTouched)
                    inPin.State = state != -1 ? (maskBit & state) != 0 : default(bool?);
            }
        }

        [ServerSetting("inpins")]
        public PinProperties[] InPins { get; } = ArrayHelper.CreateArray<PinProperties>(32);

        [ServerSetting("outpins")]
        public PinProperties[] OutPins { get; } = ArrayHelper.CreateArray<PinProperties>(32);
    }
}
