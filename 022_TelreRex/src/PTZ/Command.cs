namespace TelreRex.PTZ
{
    /// <summary>
    /// Класс - команда для управления PTZ.
    /// </summary>
    internal class Command
    {
        /// <summary>
        /// Times are in microseconds, so 50000 is 50 ms.
        /// </summary>
        private const int m_minWaitTime = 50000; // 50 ms

        private int m_time;   // время пока команда обрабатывается
        private int m_tryCount = 2; // количество попыток отправить данную команду
        private int m_repeatCount = 1; // количество повторений данные пакетов в течении определенного 
        //промежутка времени
        private int m_totalSleep = -1; // 0 < totalSleep < delay
        public byte[] Cmd { get; } // массив с командой
        public byte[] Mask { get; } // маска, которая накладывается на полученные результаты

        public int Time // время в микросесундах. Если меньше 50000, то = 50000
        {
            get => m_time;
            set
            {
                if (value < m_minWaitTime)
                {
                    m_time = m_minWaitTime;
                }
                else
                {
                    m_time = value;
                }

                // The setter raises TotalSleep to at least Time. A later TotalSleep assignment
                // below Time is ignored.
                if (m_totalSleep < m_time)
                {
                    m_totalSleep = m_time;
                }
            }
        }

        public int TryCount // если больше 0, то присвоить новое значение
        {
            get => m_tryCount;
            set
            {
                // Values of zero or less are ignored, so the previous count stays.
                if (value > 0)
                {
                    m_tryCount = value;
                }
            }
        }

        public int RepeatCount // если больше 0, то присвоить новое значение
        {
            get => m_repeatCount;
            set
            {
                if (value > 0)
                {
                    m_repeatCount = value;
                }

                // TryCount is raised to RepeatCount, so the number of tries is never below the
                // number of repeats.
                if (m_tryCount < m_repeatCount)
                    m_tryCount = m_repeatCount;
            }
        }

        public int TotalSleep // 0 < totalSleep < delay
        {
            get => m_totalSleep;
            set
            {
                if (value >= m_time)
                {
                    m_totalSleep = value;
                }
            }
        }


        public Command(byte[] cmd, int time, int tryCount)
        {
            Cmd = cmd;
            Time = time;
            TryCount = tryCount;
        }

        public Command(byte[] cmd, byte[] mask, int time, int tryCount)
            : this(cmd, time, tryCount)
        {
            Mask = mask;
        }

        public Command(byte[] cmd, byte[] mask, int time, int tryCount, int repeatCount, double multiplier = 1)
            : this(cmd, mask, time, tryCount)
        {
            RepeatCount = repeatCount;
            // This runs after Time is clamped. A multiplier below 1 leaves TotalSleep equal to
            // Time.
            TotalSleep = (int)(multiplier * Time);
        }
    }
}
