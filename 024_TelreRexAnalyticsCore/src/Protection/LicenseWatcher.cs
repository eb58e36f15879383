using Guardant;
using LicenseServer.Domain;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using TelreRex.Analytics.Core.Configuration;
using TelreRex.Analytics.Core.Protection.DongleLicenseManager;
using TelreRex.Guardant.Domain;

namespace TelreRex.Analytics.Core.Protection;

/// <summary>
/// Reads the licence now and then and hands a changed one to the configuration: a software licence
/// file bound to this board (when its path is set), else the Guardant dongle, else the demo licence
/// file. Each problem met on the way is reported once, into the licence-checking report and the log.
/// </summary>
public sealed class LicenseWatcher : IDisposable
{
    private static readonly TimeSpan Period = TimeSpan.FromMinutes(1);

    private readonly IConfigurationProvider _configurationProvider;
    private readonly Action<ServerInformation> _updateLicense;
    private readonly LicenseWatcherOptions _options;
    private readonly NonDublicateReporter _reporter;
    private readonly Timer _timer;

    public LicenseWatcher(IConfigurationProvider configurationProvider, LicenseCheckingReport report,
        Action<ServerInformation> updateLicense, LicenseWatcherOptions? options = null, ILogger? logger = null)
    {
        _configurationProvider = configurationProvider ?? throw new ArgumentNullException(nameof(configurationProvider));
        _updateLicense = updateLicense ?? throw new ArgumentNullException(nameof(updateLicense));
        _options = options ?? new LicenseWatcherOptions();
        _reporter = new NonDublicateReporter(report, logger ?? NullLogger.Instance);
        Check();
        _timer = new Timer(_ => Check(), null, Period, Period);
    }

    /// <summary>
    /// Reads the licence and, when it differs from the one in force, hands it on.
    /// </summary>
    public void Check()
    {
        try
        {
            var license = ReadLicense();
            if (!license.Equals(_configurationProvider.ServerInformation))
                _updateLicense(license);
        }
        catch (Exception e)
        {
            _reporter.Report("License reading: " + e.Message);
        }
    }

    private ServerInformation ReadLicense()
    {
        if (!string.IsNullOrEmpty(_options.LicenseFilePath)
            && SoftwareLicenseReader.TryReadLicense(_options.LicenseFilePath, _reporter, out var softwareLicense))
            return softwareLicense;

        if (TryReadDongle(out var dongleLicense))
            return dongleLicense;

        return DemoLicenseReader.ReadOrDefault(_reporter);
    }

    private bool TryReadDongle(out ServerInformation license)
    {
        license = null!;
        using var reporter = new LicenseReporter(_reporter);
        var dongleId = default(DongleId);
        try
        {
            dongleId = new DongleId(GuardantService.Instance.GetDongleInfo());
            var bytes = GuardantService.Instance.GetLicenseInfo(dongleId.InternalId);
            if (!AnalyticsLicenseSerializer.TryDeserialize(bytes, dongleId, out var licenses, reporter))
                return false;

            var composer = new AnalyticsLicenseComposer(reporter);
            foreach (var module in licenses.AnalyticsModules)
                composer.AddModule(module.ModuleNumber, module.ModuleCount);
            var result = composer.GetResult();
            license = new ServerInformation(dongleId.ToString(), (int)result.MaxChannels, (int)result.MaxExternalChannels,
                ToLicensed(result.Modules.Select(m => (m.Name, m.Count)), (engine, type) => new AnalyticsModule(engine, type)),
                ToLicensed(result.Options.Select(m => (m.Name, m.Count)), (engine, type) => new AnalyticsModuleOption(engine, type)),
                ToLicensed(result.Operations.Select(m => (m.Name, m.Count)), (engine, type) => new AnalyticsReportOption(engine, type)),
                null, LicenseType.Guardant);
            return true;
        }
        catch (GuardantException e) when (e.ErrorCode == GrdE.DongleNotFound)
        {
            reporter.DongleNotFound(dongleId);
        }
        catch (GuardantException e)
        {
            reporter.CodeRunError(dongleId, e.ErrorCode);
        }
        catch (Exception e) when (e is DllNotFoundException or EntryPointNotFoundException or BadImageFormatException)
        {
            reporter.OsPlatformUnsupported();
        }
        return false;
    }

    /// <summary>
    /// The composer names each item "Engine-TypeName"; an item whose type is not known here is left out.
    /// </summary>
    private static IReadOnlyDictionary<T, int> ToLicensed<T>(IEnumerable<(string Name, uint Count)> items, Func<string, Type, T> create)
        where T : notnull
    {
        var result = new Dictionary<T, int>();
        foreach (var (name, count) in items)
        {
            var separator = name.IndexOf('-');
            if (separator <= 0)
                continue;
            var typeName = name[(separator + 1)..];
            var type = typeof(LicenseWatcher).Assembly.GetType("TelreRex.Analytics.Core." + typeName)
                       ?? typeof(DetectorSettings).Assembly.GetType("TelreRex.Analytics.SDK." + typeName);
            if (type != null)
                result[create(name[..separator], type)] = (int)count;
        }
        return result;
    }

    public void Dispose() => _timer.Dispose();

    /// <summary>
    /// Logs each message once while it stands and keeps the standing messages in the report;
    /// ClearErrors ends them all.
    /// </summary>
    public sealed class NonDublicateReporter
    {
        private readonly LicenseCheckingReport _report;
        private readonly ILogger _logger;
        private readonly List<string> _messages = new();

        public NonDublicateReporter(LicenseCheckingReport report, ILogger logger)
        {
            _report = report ?? throw new ArgumentNullException(nameof(report));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public void Report(string message, LogLevel level = LogLevel.Error)
        {
            lock (_messages)
            {
                if (_messages.Contains(message))
                    return;
                _messages.Add(message);
                _report.CopyFrom(_messages.ToArray());
            }
            _logger.Log(level, "{Message}", message);
        }

        public void ClearErrors()
        {
            lock (_messages)
            {
                _messages.Clear();
                _report.CopyFrom(Array.Empty<string>());
            }
        }
    }
}
