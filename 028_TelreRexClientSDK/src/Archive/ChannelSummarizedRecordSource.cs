namespace TelreRex.Client.SDK.Archive
{
    /// <summary>
    /// Owns its sources: Dispose disposes each one, then reports itself through the callback.
    /// </summary>
    public class ChannelSummarizedRecordSource : SummarizedRecordsSource, IChannelRecordsSource
    {
        private readonly Action<ChannelSummarizedRecordSource> _onDispose;

        public ChannelSummarizedRecordSource(ErrorsContainer errorsContainer, Action<ChannelSummarizedRecordSource> onDispose)
            : base(errorsContainer)
        {
            _onDispose = onDispose;
        }

        public override void Dispose()
        {
            lock (_sources.SyncRoot)
            {
                foreach (var source in _sources)
                {
                    source.Days.CollectionChanged -= DaysOnCollectionChanged;
                    source.Diagnostic.ErrorsChanged -= DiagnosticOnErrorsChanged;
                    source.Dispose();
                }
                // Emptied here so base.Dispose finds no sources left to detach.
                _sources.Clear();
            }

            _onDispose.Invoke(this);
            base.Dispose();
        }
    }
}
