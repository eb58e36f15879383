namespace TelreRex.Analytics.Core
{
    /// <summary>
    /// Представляет блок <see cref="System.Threading.Tasks.Dataflow.IReceivableSourceBlock{TOutput}"/>, который асинхронно выдает данные.
    /// Его нельзя напрямую связать с целевым блоком, но через BroadcastBlock можно.
    /// </summary>
    public interface IFrameResultProcessor : IMessageProcessor<IBusMessage>
    {
        /// <summary>
        /// Если истина, то будут отбросваны анализируемые изображения до момента, пока вычислители не обработают кадр.
        /// </summary>
        bool OnlyProcessedResults { get; }

        /// <summary>
        /// Размер канала ввода данных.
        /// </summary>
        int InboundCapacity { get; }
    }
}
