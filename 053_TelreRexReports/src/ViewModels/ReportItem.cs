/*
 * Defines the catalog of report kinds: an abstract record holding a display name, a description
 * and the view-model type that opens the report, plus four parameterless records that each fix
 * those three values in their base constructor call. A consumer can create one instance of each
 * and read MainViewModelType to decide which view model to build.
 */
using TelreRex.Reports.DeviceActivity.ViewModels;
using TelreRex.Reports.HeatMaps.ViewModels;
using TelreRex.Reports.PeopleCounter.ViewModels;
using TelreRex.Reports.Visitors.ViewModels;
using System;

namespace TelreRex.Reports.ViewModels
{
    /// <summary>
    /// Positional record, so Name, Description and MainViewModelType are init-only properties, and
    /// two items of the same record type compare equal when all three values match.
    /// </summary>
    public abstract record ReportItem(
        string Name,
        string Description,
        Type MainViewModelType);

    public record CounterReport : ReportItem
    {
        public CounterReport() : base(
            "Подсчёт посетителей",
            "Отчет позволяет получить статистику посещения объекта на основе показаний модуля видеоаналитики Domination 'Подсчет посетителей'",
            typeof(CounterReportViewModel))
        {
        }
    }

    public record VisitorsReport : ReportItem
    {
        public VisitorsReport() : base(
            "Статистика уникальных посетителей",
            "Отчет позволяет получить информацию об уникальных посетителях с возможностью демографического анализа по полу и возрасту. Для работы требуется модуль видеоаналитики Domination 'Подсчет уникальных посетителей'",
            typeof(VisitorsReportViewModel))
        {
        }
    }

    public record HeatMapReport : ReportItem
    {
        public HeatMapReport() : base(
            "Тепловая карта",
            "Позволяет получить отчет на основе показаний модуля видеоаналитики Domination 'Тепловые карты'. На изображении с камеры выделяются те участки, где интенсивность движения была больше за указанный промежуток времени",
            typeof(HeatMapReportViewModel))
        {
        }
    }

    public record DeviceActivityReport : ReportItem
    {
        public DeviceActivityReport() : base(
            "Активность оборудования",
            "Позволяет получить отчет на основе показаний модуля видеоаналитики Domination 'Контроль активности оборудования'",
            typeof(DeviceActivityReportViewModel))
        {
        }
    }
}
