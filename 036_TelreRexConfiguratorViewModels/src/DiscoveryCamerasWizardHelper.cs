/*
 * Guards ONVIF discovery with a 5-second cool-down. The owner holds the countdown value and
 * exposes it through the get and set delegates, and while it is above zero Discovery and
 * ResetAndDiscovery do nothing. A successful start sets the countdown to 5, and a one-second timer
 * lowers it to zero and then disposes itself; Dispose stops a running countdown.
 */
using MaterialDesignThemes.Wpf;
using TelreRex.Configurator.SDK;
using System;
using System.Threading;

namespace TelreRex.Configurator.ViewModels
{
    public class DiscoveryCamerasWizardHelper : IDisposable
    {
        private readonly Action _onDiscoveryStarted;
        private readonly IOnvifCamerasDiscoveryService _discoveryService;
        private readonly SnackbarMessageQueue _messageQueue;
        private readonly Func<int> _getCountdown;
        private readonly Action<int> _setCountdown;
        /// <summary>
        /// At most one countdown timer lives here; Interlocked.Exchange swaps it out, so a replaced
        /// or finished timer is disposed exactly once.
        /// </summary>
        private Timer? _timerForSuspendDiscovery;

        public DiscoveryCamerasWizardHelper(Action onDiscoveryStarted,
            IOnvifCamerasDiscoveryService discoveryService, SnackbarMessageQueue messageQueue,
            Func<int> getCountdown, Action<int> setCountdown)
        {
            _onDiscoveryStarted = onDiscoveryStarted;
            _discoveryService = discoveryService;
            _messageQueue = messageQueue;
            _getCountdown = getCountdown;
            _setCountdown = setCountdown;
        }

        public void Dispose()
        {
            Interlocked.Exchange(ref _timerForSuspendDiscovery, null)?.Dispose();
        }

        /// <summary>
        /// Запустить поиск ONVIF-устройств
        /// </summary>
        public void Discovery()
        {
            if (_getCountdown() > 0)
                return;
            // The started callback runs before the call, so it has already fired even when
            // discovery fails; a failure starts no countdown, so a retry is allowed at once.
            _onDiscoveryStarted();
            try
            {
                _discoveryService.Discovery();
            }
            catch (Exception ex)
            {
                _messageQueue.Enqueue($"{Localization.OnvifCamerasDiscoveryError}: {ex.Message}");
                return;
            }
            StartSuspendDiscoveryCountdown();
        }

        public void ResetAndDiscovery()
        {
            if (_getCountdown() > 0)
                return;
            _onDiscoveryStarted();
            try
            {
                // Clears earlier results before searching again.
                _discoveryService.Clear();
                _discoveryService.Discovery();
            }
            catch (Exception ex)
            {
                _messageQueue.Enqueue($"{Localization.OnvifCamerasDiscoveryError}: {ex.Message}");
                return;
            }
            StartSuspendDiscoveryCountdown();
        }

        private void StartSuspendDiscoveryCountdown()
        {
            _setCountdown(5);
            var timer = new Timer(_ =>
            {
                var count = _getCountdown() - 1;
                _setCountdown(count);
                // After five ticks the count reaches 0, and the timer removes and disposes itself.
                if (count <= 0)
                    Interlocked.Exchange(ref _timerForSuspendDiscovery, null)?.Dispose();
            }, null, TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1));
            Interlocked.Exchange(ref _timerForSuspendDiscovery, timer)?.Dispose();
        }
    }
}
