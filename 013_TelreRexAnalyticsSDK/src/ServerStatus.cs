using System;
using System.Collections.Generic;

namespace TelreRex.Analytics.SDK
{
	/// <summary>
	/// статус сервера.
	/// </summary>	
	public class ServerStatusBase
	{
		/// <summary>
		/// статус процессов сервера.
		/// </summary>
		public ProcessStatus ProcessStatus { get; set; }

		/// <summary>
		/// статус системы.
		/// </summary>
		public SystemInfoStatus SystemInfo { get; set; }

		/// <summary>
		/// время запуска сервера.
		/// </summary>
		public DateTime? ServerStartTime { get; set; }

		/// <summary>
		/// статистика по каждому процессору.
		/// </summary>
		public MessageBusInfo MessageBus { get; set; }
	}

	/// <summary>
	/// статус сервера.
	/// </summary>	
	public sealed class ServerStatus : ServerStatusBase
	{
		/// <summary>
		/// статус потоков сервера.
		/// </summary>
		public ChannelStatus[] Channels { get; set; }
	}



	/// <summary>
	/// статус процессов сервера.
	/// </summary>
	public sealed class ProcessStatus
	{
		/// <summary>
		/// загруженность СPU процессом.
		/// </summary>
		public double ProcessorUsage { get; set; }

		/// <summary>
		/// занятая оперативная память процессом.
		/// </summary>
		public ulong MemoryUsage { get; set; }
	}

	/// <summary>
	/// статус потоков сервера.
	/// </summary>
	public sealed class ChannelStatus
	{
		/// <summary>
		/// идентификатор потока аналитики.
		/// </summary>
		public int AnalyticsChannelID { get; set; }

		/// <summary>
		/// статус процессоров потоков сервера.
		/// </summary>
		public ProcessorStatus[] Processors { get; set; }

		/// <summary>
		/// статус сервера.
		/// </summary>
		public WorkingStatusInfo WorkingStatusInfo { get; set; }

		/// <summary>
		/// статус видеоисточника.
		/// </summary>
		public TelreRexSourceStatus Source { get; set; }

		/// <summary>
		/// последняя ошибка источника.
		/// </summary>
		public string LastError { get; set; }
	}

	/// <summary>
	/// Информация о шине событий.
	/// </summary>
	public sealed class MessageBusInfo
	{
		/// <summary>
		/// Информация о шине событий.
		/// </summary>
		public IReadOnlyList<ProcessorStastics> ProcessorStastics { get; set; }
	}

	/// <summary>
	/// Статистика для каждого обработчика.
	/// </summary>
	public sealed class ProcessorStastics
	{
		/// <summary>
		/// Имя обработчика.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Статистика для обработчика.
		/// </summary>
		public EventStatistics EventStatistics { get; set; }
	}

	/// <summary>
	/// Статистика для обработчика.
	/// </summary>
	public sealed class EventStatistics
	{
		/// <summary>
		/// Время последнего отброшенного события.
		/// </summary>
		public DateTime? TimeLastEventDropped { get; set; }

		/// <summary>
		/// Количество отброшенных событий.
		/// </summary>
		public ulong CountEventsDropped { get; set; }
	}

	/// <summary>
	/// Информация о состоянии
	/// </summary>
	public class WorkingStatusInfo
	{
		/// <summary>
		/// Состояние
		/// </summary>
		public WorkingStatus Status { get; set; }

		/// <summary>
		/// Причина состояния.
		/// </summary>
		public StatusCause? Cause { get; set; }

		/// <summary>
		/// последняя ошибка процессора.
		/// </summary>
		public string LastErrorMessage { get; set; }
	}

	/// <summary>
	/// статус процессоров потоков сервера.
	/// </summary>
	public sealed class ProcessorStatus
	{
		/// <summary>
		/// Среднее время обработки кадра.
		/// </summary>
		public TimeSpan AverageProcessingTime { get; set; }

		/// <summary>
		/// Количество обработанных кадров
		/// </summary>
		public int ProcessedFrameCount { get; set; }

		/// <summary>
		/// Скорость обработки кадров в секунду.
		/// </summary>
		public double ProcessedFrameRate { get; set; }

		/// <summary>
		/// Скорость пропуска кадров в секунду.
		/// </summary>
		public double PassedThroughFrameRate { get; set; }

		/// <summary>
		/// Всего кадров на входе обработчика.
		/// </summary>
		public ulong TotalFrameCount { get; set; }

		/// <summary>
		/// Сброшено кадров за секунду.
		/// </summary>
		public int DroppedFrameCount { get; set; }

		/// <summary>
		/// Ширина кадра.
		/// </summary>
		public int FrameWidth { get; set; }

		/// <summary>
		/// Высота кадра.
		/// </summary>
		public int FrameHeight { get; set; }

		/// <summary>
		/// скорость поступающих кадров в секунду.
		/// </summary>
		public int FPS { get; set; }
	}

	/// <summary>
	/// статус видеоисточника.
	/// </summary>
	public class TelreRexSourceStatusBase
	{
		/// <summary>
		/// статус видеоисточника видео файла.
		/// </summary>
		public FileVideoSourceStatistics FileVideoSourceStatistics { get; set; }
	}


	/// <summary>
	/// статус видеоисточника.
	/// </summary>
	public sealed class TelreRexSourceStatus : TelreRexSourceStatusBase
	{
		/// <summary>
		/// статистика видеоисточника.
		/// </summary>
		public TelreRexSourceStatistics SourceStatistics { get; set; }

	}

	/// <summary>
	/// информация о видеоисточнике.
	/// </summary>
	public class TelreRexSourceStatisticsBase
	{
		/// <summary>
		/// количество распакованных кадров декодером.
		/// </summary>
		public int CountFrames { get; set; }

		/// <summary>
		/// количество удаленных кадров декодером.
		/// </summary>
		public int CountDisposedFrames { get; set; }

		/// <summary>
		/// количество распакованных кадров за секунду.
		/// </summary>	
		public int SourceFramesInSecond { get; set; }

		/// <summary>
		/// Среднее время декодирования.
		/// </summary>
		public TimeSpan AverageTimeDecoding { get; set; }

		/// <summary>
		/// количество переинициализаций декодера.
		/// </summary>
		public int CountReconnect { get; set; }

		/// <summary>
		/// задержка от реального времени.
		/// </summary>
		public TimeSpan RealTimeLag { get; set; }

		/// <summary>
		/// Количество кадров в очереди.
		/// </summary>
		public int CountQueue { get; set; }

		/// <summary>
		/// Количество пропущенных кадров за интервал (Метрика обновляется каждые 5 секунд)
		/// </summary>
		public int FramesDroppedPerInterval { get; set; }

		/// <summary>
		/// Указывает что был пропуск кадров во время прошлого обновления метрики и текущего. 
		/// При условии что в течении прошлой и текущей оценки присутствует пропуск кадров. 
		/// Если через 5 сек это условие будет ложным, сбрасывается.
		/// </summary>
		public bool HasDroppedFramesOnMultipleInterval { get; set; }
	}


	/// <summary>
	/// информация о видеоисточнике.
	/// </summary>
	public sealed class TelreRexSourceStatistics : TelreRexSourceStatisticsBase
	{
		/// <summary>
		/// количество распакованных кадров за секунду.
		/// </summary>
		public double FramesInSecondFractional { get; set; }

		/// <summary>
		/// количество распакованных кадров за секунду. Для старых версиий серверной части.
		/// </summary>
		[Obsolete("Use FramesInSecondFractional instead. For old server versions.")]
		public int FramesInSecond { get; set; }
	}


	/// <summary>
	/// информация о видеоисточнике.
	/// </summary>
	public sealed class FileVideoSourceStatistics
	{
		/// <summary>
		/// длина видео файла.
		/// </summary>
		public TimeSpan Duration { get; set; }

		/// <summary>
		/// текущее положение в видео файле.
		/// </summary>
		public TimeSpan Position { get; set; }

		/// <summary>
		/// True - видео закончилось и включен режим ожидания следующего видео, иначе false
		/// </summary>
		public bool IsEnded { get; set; }
	}


	/// <summary>
	/// статус системы.
	/// </summary>
	public sealed class SystemInfoStatus
	{
		/// <summary>
		/// Информация о видеокартах.
		/// </summary>
		public GpuInfo[] GpuInfo { get; set; }

		/// <summary>
		/// Информация о процессоре.
		/// </summary>
		public CpuInfo CpuInfo { get; set; }

		/// <summary>
		/// информация о операционной системе.
		/// </summary>
		public WindowsInfo WindowsInfo { get; set; }

		/// <summary>
		/// информация о ethernet.
		/// </summary>
		public EthernetInfo[] EthernetInfo { get; set; }

		/// <summary>
		/// информация об оперативной памяти.
		/// </summary>
		public MemoryInfo MemoryInfo { get; set; }
	}

	/// <summary>
	/// информация об оперативной памяти.
	/// </summary>
	public class MemoryInfo
	{
		/// <summary>
		/// общая емкость оперативной памяти.
		/// </summary>
		public string Capacity { get; set; }

		/// <summary>
		/// занятая емкость оперативной памяти.
		/// </summary>
		public string EngagedCapacity { get; set; }
	}

	/// <summary>
	/// Информация о видеокартах.
	/// </summary>
	public class GpuInfo
	{
		/// <summary>
		/// Имя.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Объем видеопамяти в битах.
		/// </summary>
		public string Capacity { get; set; }

		/// <summary>
		/// Состояние.
		/// </summary>
		public string Status { get; set; }

		/// <summary>
		/// Версия драйвера.
		/// </summary>
		public string DriverVersion { get; set; }

		/// <summary>
		/// Тип видеоадаптера: компьютер дискретный, интегрированный или разделяемый.
		/// </summary>
		public string AdapterType { get; set; }

		/// <summary>
		/// Версия CUDA
		/// </summary>
		public string CudaVersion { get; set; }
	}

	/// <summary>
	/// информация о процессоре.
	/// </summary>
	public class CpuInfo
	{
		/// <summary>
		/// имя процессора.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// количество ядер в процессор.
		/// </summary>
		public int NumberOfCores { get; set; }

		/// <summary>
		/// количество процессоров.
		/// </summary>
		public int NumberOfProcessors { get; set; }
	}

	/// <summary>
	/// Информация о ОС
	/// </summary>
	public class WindowsInfo
	{
		/// <summary>
		/// наименование операционной системы.
		/// </summary>
		public string Caption { get; set; }

		/// <summary>
		/// строка версии операционной системы.
		/// </summary>
		public string Version { get; set; }

		/// <summary>
		/// версия ядра операционной системы.
		/// </summary>
		public string VersionCore { get; set; }

		/// <summary>
		/// Архитекетура ОС.
		/// </summary>
		public string Architecture { get; set; }

		/// <summary>
		/// Архитекетура процесса.
		/// </summary>
		public string ProcessArchitecture { get; set; }

		/// <summary>
		/// Compares the string with the enum member names, so only the exact values "Arm64" or
		/// "Arm" count as ARM. For example, "arm64" in lowercase gives false.
		/// </summary>
		public bool IsArm => (Architecture == nameof(System.Runtime.InteropServices.Architecture.Arm64) ||
		                      Architecture == nameof(System.Runtime.InteropServices.Architecture.Arm));
	}

	/// <summary>
	/// информация о сетевом интерфейсе.
	/// </summary>
	public class EthernetInfo
	{
		/// <summary>
		/// имя сетевого интерфейса.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// IP адрес
		/// </summary>
		public string Ip { get; set; }

		/// <summary>
		/// Маска подсети.
		/// </summary>
		public string Mask { get; set; }

		/// <summary>
		/// Идентификатор сетевого интерфейса в сети.
		/// </summary>
		public string Gateway { get; set; }

		/// <summary>
		/// скорость сетевого интерфейса.
		/// </summary>
		public string Speed { get; set; }

		/// <summary>
		/// скорость сетевого интерфейса в num значении.
		/// </summary>
		public double SpeedValue { get; set; }

		/// <summary>
		/// Сетевой интерфейс или устройство
		/// </summary>
		public string Type { get; set; }
	}
}
