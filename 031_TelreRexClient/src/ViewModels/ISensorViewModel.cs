using TelreRex.Client.SDK;
using TelreRex.ClientCore.Helpers;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// Информация о GPIO-сенсоре для UI
    /// </summary>
    public interface ISensorViewModel
    {
        /// <summary>
        /// Сетевое имя датчика (из БД окружения)
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Но не описание из геометрии окружения, оно будет добавлено в Tooltop
        /// </summary>
        IGpioSensor Sensor { get; }
        
        /// <summary>
        /// Updates the sensor from an event along with the request state, which may call for a
        /// loading indicator.
        /// </summary>
        void SetValue(AnalyticsEvent ev, EventsRequestingState state);

        void SetError(string error);

    }
}
