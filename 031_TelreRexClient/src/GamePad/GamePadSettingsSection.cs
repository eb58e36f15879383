using System;
using System.Runtime.Serialization;
using TelreRex.Client.SDK;

namespace TelreRex.Client.GamePad
{
    /// <summary>
    /// Настроки игровой консоли.
    /// </summary>
    [DataContract(Namespace = "")]
    public class GamePadSettingsSection : NotifyObject
    {
        /// <summary>
        /// Имя секции в файле конфигурации.
        /// </summary>
        public const string SectionName = "GamePad";

        /// <summary>
        /// Идентификатор выбранного устройства.
        /// </summary>
        [DataMember(Name = "SelectedGamePadID")] private Guid _selectedGamePadID = Guid.Empty;

        /// <summary>
        /// Признак того, что для увеличения нужно использовать другую ось, чем для управления камерой если включен тавнат.
        /// </summary>
        [DataMember(Name = "UseDifferentZoomAxis")]
        private bool _useDifferentZoomAxis;

        /// <summary>
        /// Идентификатор выбранной игровой консоли.
        /// </summary>
        public Guid SelectedGamePadID
        {
            // Guid.Empty until a device is stored; saved settings without this entry also read
            // back as Guid.Empty, the type's default.
            get => _selectedGamePadID;
            set => SetProperty(ref _selectedGamePadID, value);
        }

        /// <summary>
        /// Saved under the fixed DataMember name, so renaming the field keeps stored values, while
        /// changing that name makes them read back as false.
        /// </summary>
        public bool UseDifferentZoomAxis
        {
            get => _useDifferentZoomAxis;
            set => SetProperty(ref _useDifferentZoomAxis, value);
        }
    }
}
