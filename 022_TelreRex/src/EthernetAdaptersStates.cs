/*
 * Classifies up to four network adapters of a server as disconnected, waiting for a DHCP address,
 * or running at low speed, based on a snapshot of the server settings. The watcher re-runs this
 * classification in Check whenever server or settings properties change, and also when one of its
 * two one-shot timers fires. Each run builds a fresh EthernetAdaptersStates and limits its masks
 * to adapters that have a non-empty IP. It then compares each mask with the last one reported and
 * calls the IReporter only when some bit differs. Nothing is reported until the server time is
 * known and the machine has been up for at least a minute.
 */
using System;
using System.Linq;
using System.Threading;

namespace TelreRex
{
    public class EthernetAdaptersStates
    {
        /// <summary>
        /// Each method receives the full four-element mask, with index 0 to 3 for the first to
        /// fourth adapter. It is called whenever any bit differs from the previous report,
        /// including when flags clear.
        /// </summary>
        public interface IReporter
        {
            void ReportDisconnected(TelreRexServer server, bool[] disconnected);
            void ReportLowSpeed(TelreRexServer server, bool[] lowSpeed);
            void ReportDHCPAddressReceiving(TelreRexServer server, bool[] dhcpAddressReceiving);
        }

        /// <summary>
        /// Состояния сетевых интерфейсов
        /// </summary>
        public bool[] DisconnectedMask { get; }
        public bool[] LowSpeedMask { get; }
        public bool[] DHCPAddressReceivingMask { get; }

        /// <summary>
        /// Builds the three masks once from the current server.Settings and never updates them
        /// afterwards. Adapter 0 is always evaluated. Adapters 1 to 3 are evaluated only when their
        /// HasNetworkAdapter flag is set and their IP string is non-empty; otherwise their slots
        /// stay false.
        /// </summary>
        public EthernetAdaptersStates(TelreRexServer server)
        {
            var settings = server.Settings;

            bool hasAdapter2 = settings.HasNetworkAdapter2 && !string.IsNullOrEmpty(server.Settings.IP2);
            bool hasAdapter3 = settings.HasNetworkAdapter3 && !string.IsNullOrEmpty(server.Settings.IP3);
            bool hasAdapter4 = settings.HasNetworkAdapter4 && !string.IsNullOrEmpty(server.Settings.IP4);

            DisconnectedMask = new bool[4];
            LowSpeedMask = new bool[4];
            DHCPAddressReceivingMask = new bool[4];

            // The else-if order gives each adapter at most one flag: disconnected wins over DHCP,
            // and DHCP wins over low speed. A speed of 50 is in both the disconnected and
            // low-speed ranges but sets only DisconnectedMask. A speed of 500 with DHCP off sets
            // LowSpeedMask, and 1000 or more sets nothing.
            if (IsDisconnected(settings.Eth0MaxSpeed))
                DisconnectedMask[0] = true;
            else if (IsDHCPAddressReceiving(settings.DHCP, settings.IP))
                DHCPAddressReceivingMask[0] = true;
            else if (IsLowSpeed(settings.Eth0MaxSpeed))
                LowSpeedMask[0] = true;

            if (hasAdapter2)
            {
                if (IsDisconnected(settings.Eth1MaxSpeed))
                    DisconnectedMask[1] = true;
                else if (IsDHCPAddressReceiving(settings.DHCP2, settings.IP2))
                    DHCPAddressReceivingMask[1] = true;
                else if (IsLowSpeed(settings.Eth1MaxSpeed))
                    LowSpeedMask[1] = true;
            }

            if (hasAdapter3)
            {
                if (IsDisconnected(settings.Eth2MaxSpeed))
                    DisconnectedMask[2] = true;
                else if (IsDHCPAddressReceiving(settings.DHCP3, settings.IP3))
                    DHCPAddressReceivingMask[2] = true;
                else if (IsLowSpeed(settings.Eth2MaxSpeed))
                    LowSpeedMask[2] = true;
            }

            if (hasAdapter4)
            {
                if (IsDisconnected(settings.Eth3MaxSpeed))
                    DisconnectedMask[3] = true;
                else if (IsDHCPAddressReceiving(settings.DHCP4, settings.IP4))
                    DHCPAddressReceivingMask[3] = true;
                else if (IsLowSpeed(settings.Eth3MaxSpeed))
                    LowSpeedMask[3] = true;
            }
        }

        private static bool IsDHCPAddressReceiving(bool isDhcpEnabled, string ip) { return isDhcpEnabled && ip == "0.0.0.0"; }

        /// <summary>
        /// Values 11 to 999 count as low; 10 and below or 1000 and above do not. Because
        /// IsDisconnected is tested first, only 100 to 999 can actually produce a low-speed flag.
        /// </summary>
        private static bool IsLowSpeed(int spid) { return spid < 1000 && spid > 10; }

        /// <summary>
        /// Any value below 100, including 0 and negative values, counts as disconnected.
        /// </summary>
        private static bool IsDisconnected(int spid) { return spid < 100; }

        /// <summary>
        /// The returned watcher runs its first check immediately and stays subscribed to server and
        /// settings events until it is disposed.
        /// </summary>
        public static IDisposable CreateWatcher(TelreRexServer server, IReporter reporter) { return new Watcher(server, reporter); }

        /// <summary>
        /// Remembers the last reported masks so that a reporter call happens only on a change.
        /// Check runs from the constructor, from property-change events and from two one-shot
        /// timers.
        /// </summary>
        private class Watcher : IDisposable
        {
            /// <summary>
            /// Сервер, к которму подключен данный наблюдатель
            /// </summary>
            private readonly TelreRexServer _server;
            private readonly IReporter _reporter;

            private Timer _upTimeTimer;
            private Timer _dhcpTimer;

            /// <summary>
            /// Настройки подключенного к наблюдателю сервера
            /// </summary>
            private TelreRexServerSettings _settings;

            /// <summary>
            /// Объект для синхронизации доступа к таймеру
            /// </summary>
            private readonly object _syncRoot = new object();

            /// <summary>
            /// Маски последних репортов
            /// </summary>
            private bool[] _reportedDisconnectedMask = new bool[4];
            private bool[] _reportedLowSpeedMask = new bool[4];
            private bool[] _reportedDHCPAddressReceivingMask = new bool[4];

            /// <summary>
            /// Holds, per adapter, the moment DHCP was last switched on. Until then the slot is
            /// DateTime.MinValue, which makes the elapsed time huge, so that slot never triggers
            /// the DHCP timer.
            /// </summary>
            private readonly DateTime[] _dhcpEnabledTime = new DateTime[4];

            /// <summary>
            /// Конструктор
            /// </summary>
            /// <param name="server">Сервер</param>
            /// <param name="reporter"></param>
            public Watcher([JetBrains.Annotations.NotNull] TelreRexServer server, [JetBrains.Annotations.NotNull] IReporter reporter)
            {
                _reporter = reporter ?? throw new ArgumentNullException("reporter");
                _server = server ?? throw new ArgumentNullException("server");
                _server.PropertyChanged += ServerOnPropertyChanged;
                _settings = server.Settings;
                _settings.PropertyChanged += SettingsOnPropertyChanged;
                // Evaluation starts synchronously, so the reporter can be called before the
                // constructor returns.
                Check();
            }

            /// <summary>
            /// Unsubscribes from the settings object held now, which may be a replacement picked up
            /// in ServerOnPropertyChanged.
            /// </summary>
            public void Dispose()
            {
                _server.PropertyChanged -= ServerOnPropertyChanged;
                _settings.PropertyChanged -= SettingsOnPropertyChanged;
                lock (_syncRoot)
                {
                    if (_upTimeTimer != null)
                    {
                        _upTimeTimer.Dispose();
                        _upTimeTimer = null;
                    }

                    if (_dhcpTimer != null)
                    {
                        _dhcpTimer.Dispose();
                        _dhcpTimer = null;
                    }
                }
            }

            /// <summary>
            /// Minimum time since boot before adapter states are acted on and reported.
            /// </summary>
            private static TimeSpan ConfidenceUpTime = TimeSpan.FromMinutes(1);
            /// <summary>
            /// Window after DHCP is switched on during which Check keeps scheduling re-checks.
            /// </summary>
            private static readonly TimeSpan DhcpEnabledMaxTime = TimeSpan.FromSeconds(5);

            /// <summary>
            /// Returns at once while the server time is unknown, and defers while uptime is under a
            /// minute. Otherwise it recomputes the masks, limits them to used adapters, and calls
            /// each reporter method whose mask changed since its last report.
            /// </summary>
            private void Check()
            {
                if (_settings.Time == DateTime.MinValue)
                    return; // если время не запрошено и не получено - дальнейшие проверки бессмысленны

                TimeSpan upTime = _settings.Time.Subtract(_settings.BootTime);

                // Example: an uptime of 20 s creates a one-shot timer that fires in 40 s. A timer
                // already pending is left alone, so repeated early calls do not stack timers.
                if (upTime < ConfidenceUpTime)
                {
                    lock (_syncRoot)
                    {
                        if (_upTimeTimer == null)
                            _upTimeTimer = new Timer(OnUpTimeTimerElapsed, this, ConfidenceUpTime.Subtract(upTime), Timeout.InfiniteTimeSpan);
                    }
                    return;
                }
                // к текущему моменту компьютер стартовал достаточно давно.

                lock (_syncRoot)
                {
                    // Past the threshold, any pending up-time timer is dropped because this call
                    // does the deferred check itself.
                    if (_upTimeTimer != null)
                    {
                        _upTimeTimer.Dispose();
                        _upTimeTimer = null;
                    }
                }

                var states = new EthernetAdaptersStates(_server);

                // Index order matches the masks. Adapter 0 also needs a non-empty IP here, which
                // the constructor does not require.
                bool[] isAdapterUsed = {
        !string.IsNullOrEmpty(_settings.IP),
        !string.IsNullOrEmpty(_settings.IP2),
        !string.IsNullOrEmpty(_settings.IP3),
        !string.IsNullOrEmpty(_settings.IP4)
      };

                var disconnectedMask = And(states.DisconnectedMask, isAdapterUsed);
                // XOR marks the adapters whose flag changed. Reported [F,F,F,F] against new
                // [T,F,F,F] gives [T,F,F,F], so ReportDisconnected fires. A later all-false mask
                // fires again to signal recovery, and an unchanged mask causes no call.
                if (!IsEmpty(Xor(_reportedDisconnectedMask, disconnectedMask)))
                {
                    _reporter.ReportDisconnected(_server, disconnectedMask);
                    _reportedDisconnectedMask = disconnectedMask;
                }

                var lowSpeedMask = And(states.LowSpeedMask, isAdapterUsed);
                if (!IsEmpty(Xor(_reportedLowSpeedMask, lowSpeedMask)))
                {
                    _reporter.ReportLowSpeed(_server, lowSpeedMask);
                    _reportedLowSpeedMask = lowSpeedMask;
                }

                var dhcpAddressReceivingMask = And(states.DHCPAddressReceivingMask, isAdapterUsed);
                if (!IsEmpty(Xor(_reportedDHCPAddressReceivingMask, dhcpAddressReceivingMask)))
                {
                    _reporter.ReportDHCPAddressReceiving(_server, dhcpAddressReceivingMask);
                    _reportedDHCPAddressReceivingMask = dhcpAddressReceivingMask;
                }

                // Когда выяснится, что сетевой адаптер получил адрес по DHCP?
                // Было бы неплохо, конечно, получать сообщения-события об этом от сервера.
                // Но они не приходят. Поэтому на таймаутах проверяем...
                TimeSpan minDiffFromEnabling = _dhcpEnabledTime.Min(DateTime.Now.Subtract);
                // The server sends no event when an address arrives, so this polls instead. The
                // smallest elapsed time since any adapter's DHCP enabling is used. Example: DHCP
                // switched on 2 s ago gives 2 s, which is under 5 s, so StartTimer(2 s) is called.
                if (minDiffFromEnabling < DhcpEnabledMaxTime)
                    StartTimer(minDiffFromEnabling);
            }

            /// <summary>
            /// Проверить маску на наличие непустых элементов
            /// </summary>
            private static bool IsEmpty(bool[] mask)
            {
                // Also true for an empty array.
                return mask.All(i => !i);
            }

            /// <summary>
            /// Zip stops at the shorter array; every mask here has four elements.
            /// </summary>
            private static bool[] Xor(bool[] x, bool[] y)
            {
                return x.Zip(y, (item1, item2) => item1 ^ item2).ToArray();
            }

            private static bool[] And(bool[] x, bool[] y)
            {
                return x.Zip(y, (item1, item2) => item1 & item2).ToArray();
            }

            /// <summary>
            /// Вызывается по окончании времени ожидания включения сетевого адаптера
            /// </summary>
            private void OnUpTimeTimerElapsed(object state)
            {
                // отключить ранее созданный таймер
                lock (_syncRoot)
                {
                    // Clearing the field before Check lets Check create a new up-time timer if
                    // uptime is still under the threshold.
                    _upTimeTimer?.Dispose();
                    _upTimeTimer = null;
                }

                // проверить состояния сетевых адаптеров
                Check();
            }

            /// <summary>
            /// Вызывается по окончании времени ожидания получения сервером адреса по DHCP
            /// </summary>
            private void OnDHCPTimerElapsed(object state)
            {
                // Clearing the field lets Check schedule the next DHCP re-check while the window
                // is still open.
                lock (_syncRoot)
                {
                    _dhcpTimer?.Dispose();
                    _dhcpTimer = null;
                }

                Check();
            }

            /// <summary>
            /// On a Settings change, the event subscription moves to the new object and the
            /// disconnected and low-speed baselines reset to all false. The next Check therefore
            /// reports flagged adapters again; Check is not run here. An IsConnected change
            /// triggers Check only on connecting.
            /// </summary>
            private void ServerOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
            {
                switch (args.PropertyName)
                {
                    case "Settings":
                        _settings.PropertyChanged -= SettingsOnPropertyChanged;
                        _settings = _server.Settings;
                        _settings.PropertyChanged += SettingsOnPropertyChanged;
                        _reportedDisconnectedMask = new bool[4];
                        _reportedLowSpeedMask = new bool[4];
                        break;
                    case "IsConnected":
                        if (_server.IsConnected)
                            Check();
                        break;
                }
            }

            /// <summary>
            /// Changes to speed, adapter presence or IP rerun Check. Turning DHCP on first stamps
            /// _dhcpEnabledTime so that Check starts polling. For DHCP4, Check runs only when the
            /// flag turns on.
            /// </summary>
            private void SettingsOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
            {
                switch (args.PropertyName)
                {
                    case "Eth0MaxSpeed":
                    case "Eth0OutSpeed":
                    case "Eth1MaxSpeed":
                    case "Eth2MaxSpeed":
                    case "Eth3MaxSpeed":
                    case "Eth3OutSpeed":
                    case "Eth1InSpeed":
                    case "Eth2InSpeed":

                    case "HasNetworkAdapter2":
                    case "HasNetworkAdapter3":
                    case "HasNetworkAdapter4":
                    case "IP":
                    case "IP2":
                    case "IP3":
                    case "IP4":
                        Check();
                        break;
                    case "DHCP":
                        if (_settings.DHCP)
                            _dhcpEnabledTime[0] = DateTime.Now;
                        Check();
                        break;
                    case "DHCP2":
                        if (_settings.DHCP2)
                            _dhcpEnabledTime[1] = DateTime.Now;
                        Check();
                        break;
                    case "DHCP3":
                        if (_settings.DHCP3)
                            _dhcpEnabledTime[2] = DateTime.Now;
                        Check();
                        break;
                    case "DHCP4":
                        if (_settings.DHCP4)
                        {
                            _dhcpEnabledTime[3] = DateTime.Now;
                            Check();
                        }
                        break;
                }
            }

            /// <summary>
            /// Does nothing while the server time is unknown. Otherwise it replaces any pending
            /// DHCP timer with a one-shot timer set to CalcNextCheckTime.
            /// </summary>
            private void StartTimer(TimeSpan interval)
            {
                if (_settings.Time == DateTime.MinValue)
                    return;

                lock (_syncRoot)
                {
                    _dhcpTimer?.Dispose();
                    TimeSpan upTime = _settings.Time.Subtract(_settings.BootTime);
                    _dhcpTimer = new Timer(OnDHCPTimerElapsed,
                        this,
                        CalcNextCheckTime(upTime, interval),
                        Timeout.InfiniteTimeSpan);
                }
            }

            /// <summary>
            /// Returns the later of the time left until the one-minute uptime mark and minTime.
            /// Example: uptime 50 s with minTime 2 s gives 10 s; uptime 90 s gives a checkTime of
            /// −30 s, so 2 s is returned.
            /// </summary>
            private static TimeSpan CalcNextCheckTime(TimeSpan upTime, TimeSpan minTime)
            {
                TimeSpan checkTime = ConfidenceUpTime.Subtract(upTime);

                return checkTime < minTime ? minTime : checkTime;
            }
        }
    }
}
