using System.Xml.Serialization;

namespace TelreRex
{
    /// <summary>
    /// Показания сенсоров BLE-Meter
    /// </summary>
    public class FemtoSensorData : SensorData
    {
        /// <summary>
        /// Время записи измерений сервером
        /// </summary>
        [XmlElement(ElementName = "tm")]
        public string TimeStamp { get; set; }

        /// <summary>
        /// Состояние контроллера датчика
        /// </summary>
        [XmlElement(ElementName = "stv")]
        public string Stv { get; set; }

        /// <summary>
        /// Темперетаура контроллера
        /// </summary>
        [XmlElement(ElementName = "trm")]
        public string Temperature { get; set; }

        /// <summary>
        /// Напряжение подстройки АЦП 
        /// </summary>
        [XmlElement(ElementName = "upit")]
        public string Voltage { get; set; }


        /// <summary>
        /// Измерения 0-го датчика
        /// </summary>
        [XmlElement(ElementName = "vle0")]
        public string Value0 { get; set; }


        /// <summary>
        /// Измерения 1-го датчика
        /// </summary>
        [XmlElement(ElementName = "vle1")]
        public string Value1 { get; set; }


        /// <summary>
        /// Измерения 2-го датчика
        /// </summary>
        [XmlElement(ElementName = "vle2")]
        public string Value2 { get; set; }

        /// <summary>
        /// Измерения 3-го датчика
        /// </summary>
        [XmlElement(ElementName = "vle3")]
        public string Value3 { get; set; }

        /// <summary>
        /// Измерения 4-го датчика
        /// </summary>
        [XmlElement(ElementName = "vle4")]
        public string Value4 { get; set; }

        /// <summary>
        /// Измерения 5-го датчика
        /// </summary>
        [XmlElement(ElementName = "vle5")]
        public string Humidity { get; set; }

        /// <summary>
        /// Номер фрейма шлюза (не обязательный)
        /// </summary>
        [XmlElement(ElementName = "strel")]
        public string Strel { get; set; }

        /// <summary>
        /// Время фрейма шлюза (не обязательный)
        /// </summary>
        [XmlElement(ElementName = "tmrel")]
        public string Tmrel { get; set; }
    }
}
