using System;
using System.Collections.Generic;

namespace TelreRex.Analytics.SDK.Types
{
    /// <summary>
    /// Отчёт счётчика
    /// </summary>
    public class CounterReport
    {
        /// <summary>
        /// Запрос для отчёта по счётчику
        /// </summary>
        public CounterReportRequest Request { get; set; }
        
        /// <summary>
        /// Результаты подсчётов
        /// </summary>
        public List<CounterIntervalReport> Results { get; set; }
    }

    /// <summary>
    /// Отчёт счётчика по интервалу
    /// </summary>
    public class CounterIntervalReport
    {
        /// <summary>
        /// Начало временного интервала, для которого подсчитаны входы и выходы
        /// </summary>
        public DateTime IntervalFrom { get; set; }
        
        /// <summary>
        /// Конец временного интервала, для которого подсчитаны входы и выходы
        /// </summary>
        public DateTime IntervalTo { get; set; }
        
        /// <summary>
        /// Количество вошедших - было (дельта) между IntervalFrom и IntervalTo 
        /// (т.е. минус входы в начале интервала)
        /// </summary>
        public int IntervalInCount { get; set; }
        
        /// <summary>
        /// Количество вышедших - было (дельта) между IntervalFrom и IntervalTo 
        /// (т.е. минус выходы в начале интервала)
        /// </summary>
        public int IntervalOutCount { get; set; }
    }
}
