using System.Threading.Tasks.Dataflow;

namespace TelreRex.Analytics.Core
{
    /// <summary>
    /// Creates a processor from a string identifier.
    /// </summary>
    public interface IAnalyticsProcessorFactory
    {
        /// <summary>
        /// Создает экземпляр обработчика аналитики по заданному идентификатору.
        /// </summary>
        /// <param name="processorID">Идентификатор обработчика.</param>
        IAnalyticsProcessor CreateAnalyticsProcessor(string processorID);
    }
}
