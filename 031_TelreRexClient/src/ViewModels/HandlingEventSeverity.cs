namespace TelreRex.Client.ViewModels
{
    public enum HandlingEventSeverity
    {
        /// <summary>
        ///  Не заметная мелочь
        /// </summary>
        Low,
        /// <summary>
        ///  Событие среднего размера, то, что старается игнорировать
        /// </summary>
        Medium,
        /// <summary>
        /// Собственно большое событие, на котором надо сосредоточить внимание
        /// </summary>
        Hi,
     
        /// <summary>
        /// Ranked above Hi; values are in ascending order of severity.
        /// </summary>
        Critical
        
    }
}
