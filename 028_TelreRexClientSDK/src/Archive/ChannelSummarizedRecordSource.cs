namespace TelreRex.Client.SDK.Archive
{
    /// <summary>
    /// Owns its sources: Dispose reports itself through the callback, then, once no caller holds it
    /// any more, disposes each one.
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
            _onDispose.Invoke(this);
            if (IsInUse)
                return;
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

            base.Dispose();
        }
    }
}
