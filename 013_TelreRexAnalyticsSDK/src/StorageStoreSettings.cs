using System;
using Newtonsoft.Json;

namespace TelreRex.Analytics.SDK
{
	/// <summary>
	/// Настройки сохранения
	/// </summary>
	public class EventConfig
	{
		/// <summary>
		/// Разрешать сохранение в БД
		/// </summary>
		public bool Store { get; set; } = true;

		/// <summary>
		/// Разрешать сохранение изображения
		/// </summary>
		public bool StoreScene { get; set; } = true;
		
		/// <summary>
		/// Размер сцены сохраняемой в БД
		/// </summary>
		public Types.SceneSizeOptions SceneSize { get; init; }
	}

	/// <inheritdoc cref="EventConfig"/>
	public class FaceTracingConfig : EventConfig
	{
		/// <summary>
		/// Максимальное количество лиц сохраняемых в трейсе
		/// </summary>
		public int MaxFacesInTrace { get; set; } = 10;
	}
	
	/// <inheritdoc cref="EventConfig"/>
	public class HumanTracingConfig : EventConfig
	{
		/// <summary>
		/// Максимальное количество людей сохраняемых в трейсе
		/// </summary>
		public int MaxHumansInTrace { get; set; } = 10;
	}

	/// <summary>
	/// Класс параметров сохранения событий с канала
	/// </summary>
	public class StorageStoreSettings
	{
		/// <summary>
		/// Глубина хранения событий в БД
		/// </summary>
		public TimeSpan Depth { get; set; }
		
		/// <inheritdoc cref="FaceTracingConfig"/>
		public FaceTracingConfig FaceTracing { get; set; }
		
		/// <inheritdoc cref="HumanTracingConfig"/>
		public HumanTracingConfig HumanTracing { get; set; }
		
		/// <inheritdoc cref="EventConfig"/>
		public EventConfig IntrusionEntered { get; set; }
		
		/// <inheritdoc cref="EventConfig"/>
		public EventConfig IntrusionExited { get; set; }
		
		/// <inheritdoc cref="EventConfig"/>
		public EventConfig LineCrossedIn { get; set; }
		
		/// <inheritdoc cref="EventConfig"/>
		public EventConfig LineCrossedOut { get; set; }
		
		/// <inheritdoc cref="EventConfig"/>
		public EventConfig ObjectLeft { get; set; }
		
		/// <inheritdoc cref="EventConfig"/>
		public EventConfig ObjectRemoved { get; set; }
		
		/// <inheritdoc cref="EventConfig"/>
		public EventConfig Sabotage { get; set; }
		
		/// <inheritdoc cref="EventConfig"/>
		public EventConfig CounterIn { get; set; }
		
		/// <inheritdoc cref="EventConfig"/>
		public EventConfig CounterOut { get; set; }
		
		/// <inheritdoc cref="EventConfig"/>
		public EventConfig MotionDetected { get; set; }
		
		/// <inheritdoc cref="EventConfig"/>
		public EventConfig Heatmap { get; set; }
		
		/// <inheritdoc cref="EventConfig"/>
		public EventConfig FireDetected { get; set; }
		
		/// <inheritdoc cref="EventConfig"/>
		public EventConfig SmokeDetected { get; set; }
		
		/// <inheritdoc cref="EventConfig"/>
		public EventConfig LoudSoundDetected { get; set; }
		
		/// <inheritdoc cref="EventConfig"/>
		public EventConfig LowSpeed { get; set; }
		
		/// <inheritdoc cref="EventConfig"/>
		public EventConfig HighSpeed { get; set; }
		
		/// <inheritdoc cref="EventConfig"/>
		public EventConfig WrongDirection { get; set; }
		
		/// <inheritdoc cref="EventConfig"/>
		public EventConfig Activity { get; set; }
		
		/// <inheritdoc cref="EventConfig"/>
		public EventConfig Inactivity { get; set; }
		
		/// <inheritdoc cref="EventConfig"/>
		public EventConfig FaceHiding { get; set; }
		
		/// <inheritdoc cref="EventConfig"/>
		public EventConfig Wagons { get; set; }
		
		/// <inheritdoc cref="EventConfig"/>
		public EventConfig LicensePlates { get; set; }
		
		/// <inheritdoc cref="EventConfig"/>
		public EventConfig ObjectDetected { get; set; }
		
		/// <inheritdoc cref="EventConfig"/>
		public EventConfig NoFaceMaskDetected { get; set; }
		
		/// <inheritdoc cref="EventConfig"/>
		public EventConfig FaceDetected { get; set; }
		
		/// <inheritdoc cref="EventConfig"/>
		public EventConfig NoHardhatDetected { get; set; }
		
		/// <inheritdoc cref="EventConfig"/>
		public EventConfig NoTopCoverallsDetected { get; set; }
		
		/// <inheritdoc cref="EventConfig"/>
		public EventConfig NoBottomCoverallsDetected { get; set; }
		
		/// <inheritdoc cref="EventConfig"/>
		public EventConfig HumanInDangerDetected { get; set; }

		/// <inheritdoc cref="EventConfig"/>
		public EventConfig ObstacleAppeared { get; set; }

		/// <inheritdoc cref="EventConfig"/>
		public EventConfig ObstacleDisappeared { get; set; }
		
		/// <inheritdoc cref="EventConfig"/>
		public EventConfig DeviceInactivity { get; set; }
		
		/// <inheritdoc cref="EventConfig"/>
		public EventConfig DeviceActivity { get; set; }
		
		/// <inheritdoc cref="EventConfig"/>
		public EventConfig MinObjectViolated { get; set; }
		
		/// <inheritdoc cref="EventConfig"/>
		public EventConfig MaxObjectViolated { get; set; }

		/// <inheritdoc cref="EventConfig"/>
		public EventConfig CodeRecognized { get; set; }

		/// <inheritdoc cref="EventConfig"/>
		public EventConfig AlarmEvents { get; set; }
		
		/// <inheritdoc cref="EventConfig"/>
		public EventConfig FakeFaceDetected { get; set; }
		
		/// <inheritdoc cref="EventConfig"/>
		public EventConfig SmokingDetected { get; set; }
		
		/// <inheritdoc cref="EventConfig"/>
		public EventConfig ObjectTypeDetected { get; set; }
		
		/// <inheritdoc cref="EventConfig"/>
		public EventConfig MaxVolumeViolated { get; set; }
		
		/// <inheritdoc cref="EventConfig"/>
		public EventConfig MinVolumeViolated { get; set; }
		
		/// <inheritdoc cref="EventConfig"/>
		public EventConfig MaxAreaViolated { get; set; }
		
		/// <inheritdoc cref="EventConfig"/>
		public EventConfig MinAreaViolated { get; set; }
		
		/// <inheritdoc cref="EventConfig"/>
		public EventConfig MaxHeightViolated { get; set; }
		
		/// <inheritdoc cref="EventConfig"/>
		public EventConfig MinHeightViolated { get; set; }
		
		/// <inheritdoc cref="EventConfig"/>
		public EventConfig GestureReaction { get; set; }
		
		/// <inheritdoc cref="EventConfig"/>
		public EventConfig MultiClasEventDetected { get; set; }
		
		/// <inheritdoc cref="EventConfig"/>
		public EventConfig PoseDetected { get; set; }
		
		/// <inheritdoc cref="EventConfig"/>
		public EventConfig HumanLoiteringDetected { get; set; }
		
		/// <inheritdoc cref="EventConfig"/>
		public EventConfig NoProtectiveEquipmentDetected { get; set; }

		/// <inheritdoc cref="EventConfig"/>
		public EventConfig ItemDetected { get; set; }

		/// <inheritdoc cref="EventConfig"/>
		public EventConfig SafetyControl { get; set; }

		/// <inheritdoc cref="EventConfig"/>
		public EventConfig ShiftDetectedEvent { get; set; }
	}
}
