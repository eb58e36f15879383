/*
 * Runs a visitors report request under a Lifetime and exposes a command that ends it. The
 * lifetime's token is passed to UniqueReportExecution.ExecuteAsync, and both CancelCommand and
 * closing the view model dispose that lifetime.
 */
using Catel.MVVM;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Reports;
using TelreRex.UICommon;

namespace TelreRex.Reports.Visitors.ViewModels
{
    public class VisitorsReportProgressViewModel : ViewModelBase
    {
        private UniqueReportExecution UniqueReportExecution { get; }

        public bool IsCancellationRequested => _lifetime.Token.IsCancellationRequested;

        public Command CancelCommand { get; }

        private readonly Lifetime _lifetime = new();

        public VisitorsReportProgressViewModel(UniqueReportExecution uniqueReportExecution)
        {
            UniqueReportExecution = uniqueReportExecution ?? throw new ArgumentNullException(nameof(uniqueReportExecution));

            // The command can execute only while no cancellation has been requested on the
            // lifetime's token.
            CancelCommand = new Command(CancelGetVisitorEvents, () => !IsCancellationRequested);
        }

        public async Task<UniquePersonReportResponse?> GetEventsCountersAsync(VisitorsReportRequest reportRequest)
        {
            try
            {
                // Every failure leaves as AnalyticsException. An existing one is wrapped again
                // with its own message, and any other exception gets a fixed message with the
                // original as the inner exception.
                return await UniqueReportExecution.ExecuteAsync(reportRequest, _lifetime.Token);
            }
            catch (AnalyticsException ex)
            {
                throw new AnalyticsException(ex.Message, ex);
            }
            catch (Exception ex)
            {
                throw new AnalyticsException("Ошибка при формировании отчёта", ex);
            }
        }

        protected override Task CloseAsync()
        {
            // Closing disposes the lifetime before base closing runs.
            CancelGetVisitorEvents();
            return base.CloseAsync();
        }

        private void CancelGetVisitorEvents()
        {
            _lifetime.Dispose();
        }
    }
}
