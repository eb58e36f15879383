/*
 * Runs an action repeatedly at a fixed period while auto-update is switched on; SetState starts or
 * stops a background loop and GetState returns the last requested state.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Reports.Visitors.ViewModels
{
    public class Updater
    {
        public Updater(Action action, TimeSpan period)
        {
            if (period <= TimeSpan.Zero)
            {
                throw new ArgumentOutOfRangeException(nameof(period));
            }

            _action = action ?? throw new ArgumentNullException(nameof(action));
            _period = period;
        }

        /// <summary>
        /// Any running loop is cancelled and its token source disposed first, so enabling twice
        /// restarts the timer instead of running two loops. The new loop is not awaited, so this
        /// returns at once.
        /// </summary>
        public void SetState(bool able)
        {
            _isAutoUpdating = able;
            
            if (_isAutoUpdating) 
            {
                  _cts?.Cancel();
                  _cts?.Dispose();
                  _cts = new();
                  RefreshReportAsync(_cts.Token);   
            }
            else
            {
                  _cts?.Cancel();
                  _cts?.Dispose();
                  _cts = null;
            }
        }

        public bool GetState()
        {
            return _isAutoUpdating;
        }

        /// <summary>
        /// The action runs after each wait, not before the first: with a 30-second period it fires
        /// at 30, 60 and 90 seconds. Any exception, whether from cancellation or thrown by the
        /// action, ends the loop without being rethrown.
        /// </summary>
        private async Task RefreshReportAsync(CancellationToken cancellationToken)
        {
            try
            {
                while (!cancellationToken.IsCancellationRequested)
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    await Task.Delay(_period, cancellationToken);

                    _action();
                }   
            }
            catch
            {
            }
        }

        private readonly Action _action;
        private readonly TimeSpan _period;

        private CancellationTokenSource? _cts;

        private bool _isAutoUpdating;
    }
}
