/*
 * Stores the chosen speed and temperature measurements as a data contract, serializing the private
 * fields while the public setters raise change notifications. After deserialization, any
 * measurement missing from the data is replaced by a default object.
 */
using System.Runtime.Serialization;
using TelreRex.Client.SDK;

namespace TelreRex.Client
{
    [DataContract(Namespace = "")]
    public class MeasurementUnitsSettings : NotifyObject
    {
        /// <summary>
        /// The serializer writes and reads the fields directly, so loading does not pass through
        /// the setters.
        /// </summary>
        [DataMember(Name = nameof(Speed))]
        private SpeedMeasurement _speed;

        [DataMember(Name = nameof(Temperature))]
        private TemperatureMeasurement _temperature;

        public SpeedMeasurement Speed
        {
            get { return _speed; }
            set { SetProperty(ref _speed, value, nameof(Speed)); }
        }

        public TemperatureMeasurement Temperature
        {
            get { return _temperature; }
            set { SetProperty(ref _temperature, value, nameof(Temperature)); }
        }

        /// <summary>
        /// DataContractSerializer runs no constructors, so a field absent from the data stays null;
        /// this sets a new default through the setter, which also raises a notification.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext streamingContext)
        {
            if (Speed == null)
                Speed = new SpeedMeasurement();
            if (Temperature == null)
                Temperature = new TemperatureMeasurement();
        }
    }
}
