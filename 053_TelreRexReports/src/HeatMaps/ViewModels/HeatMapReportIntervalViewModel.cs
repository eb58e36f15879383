using System;
using System.Linq;

using Catel.MVVM;

using TelreRex.Client.SDK.Reports;

namespace TelreRex.Reports.HeatMaps.ViewModels
{
	/// <summary>
	/// Интервал отчёта о тепловой карте
	/// </summary>
	public class HeatMapReportIntervalViewModel : ViewModelBase
	{
		/// <summary>
		/// Данные интервала
		/// </summary>
		private readonly HeatMapReportInterval _model;

		/// <summary>
		/// Время
		/// </summary>
		public string IntervalTime { get; }

		/// <summary>
		/// Среднее количество движения за этот интервал
		/// </summary>
		public float AverageMovement { get; }


		/// <summary>
		/// Индикатор необработки по запросу интервала
		/// (просто пропущен и нужно получить данные вручную)
		/// </summary>
		public bool IgnoredByRequest { get; }

		/// <summary>
		/// Нет данных по запрошенному интервалу
		/// (видеоархив отсутствует, поврежден или еще не построен документ данных за этот интервал)
		/// </summary>
		public bool IsNoData { get; }


		public HeatMapReportIntervalViewModel(HeatMapReportInterval model)
		{
			_model = model;

			var periodSpan = model.EndDateTime - model.StartDateTime;
			// The label format follows this slice's own length: a 15-minute slice shows "HH:mm", 6
			// hours shows "dd/MM HH:mm", one day shows "dd/MM/yy".
			string strFormat = GetLabelFormatString(periodSpan);
			IntervalTime = model.StartDateTime.ToString(strFormat);

			// A slice without data reports zero motion, so ignored or empty slices still get a
			// value.
			AverageMovement = model.Data != null ? model.Data.GetData().Sum() / model.Data.GetData().Length : 0;

			IgnoredByRequest = model.IsIgnoreByRequest;

			IsNoData = model.IsNoData;
		}

		/// <summary>
		/// Получить значение времени начала интервала
		/// </summary>
		public DateTime GetStartDate()
		{
			return _model.StartDateTime;
		}

		/// <summary>
		/// Получить значение времени окончания интервала
		/// </summary>
		public DateTime GetEndDate()
		{
			return _model.EndDateTime;
		}


		/// <summary>
		/// Получить строку формата из длительности первого интервала
		/// </summary>
		/// <param name="period">Длительность</param>
		/// <returns>Подходящий формат для отчёта</returns>
		private static string GetLabelFormatString(TimeSpan period)
		{
			// The bounds are strict, so a slice of exactly one hour already includes the date.
			if (period.TotalHours < 1)      // Меньше часа
				return "HH:mm";
			if (period.TotalDays < 1)       // Дни до одного часа
				return "dd/MM HH:mm";
			if (period.TotalDays < 30)      // Месяцы до дней
				return "dd/MM/yy";
			// Slices of 30 days or longer show only month and year.
			return "MM/yy";                 // До месяцев
		}
	}
}
