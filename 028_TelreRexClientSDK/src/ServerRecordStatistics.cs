namespace TelreRex.Client.SDK
{
    /// <summary>
    /// Статистика записи видеосервера.
    /// </summary>
    /// <remarks>
    /// !!! WARNING: изменение данных гарантируется только в UI потоке! Методы необходимо обновлять в UI потоке!.
    /// </remarks>
    public class ServerRecordStatistics : NotifyObject
    {
        /// <summary>
        /// Changes raise notifications through SetProperty, so the setters have to be called on the
        /// UI thread, as the class remarks require.
        /// </summary>
        private double _currentIncomingTraffic;
        private double _currentOutgoingTraffic;
        private double _currentRecordingSpeed;

        /// <summary>
        /// Возвращает суммарный входящий трафик по всем записываемым камерам.
        /// </summary>
        public double CurrentIncomingTraffic
        {
            get => _currentIncomingTraffic;
            set => SetProperty(ref _currentIncomingTraffic, value, nameof(CurrentIncomingTraffic));
        }

        /// <summary>
        /// Возвращает суммарный исходящий трафик по всем записывающим камерам.
        /// </summary>
        public double CurrentOutgoingTraffic
        {
            get => _currentOutgoingTraffic;
            set => SetProperty(ref _currentOutgoingTraffic, value, nameof(CurrentOutgoingTraffic));
        }

        /// <summary>
        /// Возвращает скорость записи в байтах за секунду.
        /// </summary>
        public double CurrentRecordingSpeed
        {
            get => _currentRecordingSpeed;
            set => SetProperty(ref _currentRecordingSpeed, value, nameof(CurrentRecordingSpeed));
        }
    }
}
