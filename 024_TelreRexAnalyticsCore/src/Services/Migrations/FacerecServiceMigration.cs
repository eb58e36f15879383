/*
 * Moves stored face templates to the "12v30" recognition method. The expected call order is
 * IsAvailableAsync, then Prepare, then Start, then CancelAsync or DisposeAsync. IsAvailableAsync
 * requires a FaceSDK component of at least 3.20 and a positive matcher license, then requires
 * either existing faces to migrate or an older current method. Prepare writes the target method
 * name to a pending file and registers the newest FaceSDK folder in the integration configuration.
 * Start runs the migration on a long-running task, saves a report and, on success, copies the
 * pending method name into the engine's method.config before deleting the pending file.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using TelreRex.Analytics.Core.Configuration;
using TelreRex.Analytics.Core.Types.Migration;

namespace TelreRex.Analytics.Core.Services.Migrations;

[UsedImplicitly]
[ServiceMigrationName("face-method-template-migration",
    "Миграция 'Распознавание лиц' на улучшенные методы")]
internal class FacerecServiceMigration : IServiceMigration, IAsyncDisposable
{
    /// <summary>
    /// This one name is written to the pending config file, used as the database query key and
    /// parsed as the version to compare against.
    /// </summary>
    private const string MigrationMethodName = "12v30";

    private const string FaceSdkName = "FaceSDK";

    public event AsyncEventHandler? PrepareCompletedAsync;

    public event AsyncEventHandler? MigrationCompletedAsync;

    private readonly CancellationTokenSource _cts;

    private readonly ILogger<FacerecServiceMigration>? _logger;
    
    private readonly Lazy<IFaceRecognitionService> _faceRecognitionMigration;

    private readonly Lazy<IMigrationFaceDatabase> _migrationDatabase;

    private readonly Lazy<IRecognitionMethodSelector> _faceMethodSelector;
    
    private readonly IIntegrationConfigurationProvider _integrationConfiguration;

    private readonly Progress<FaceMigrationProgressResult> _progressMigration;

    private readonly MethodEngineString _migrationMethodEngineString = new MethodEngineString(MigrationMethodName);

    private FaceMigrationProgressResult _progress;

    /// <summary>
    /// Caches the availability answer; null means not decided yet. A failed FaceSDK version check
    /// returns false without caching, so the next call checks again.
    /// </summary>
    private bool? _isInit;

    private Task? _serviceTask;

    /// <summary>
    /// CompleteAsync sets this, so CancelAsync does not write a second report or raise the event
    /// twice after the task has already finished.
    /// </summary>
    private bool _isCompleted;
    
    /// <summary>
    /// Метод проверяет целесообразность запуска миграции
    /// </summary>
    public async Task<bool> IsAvailableAsync()
    {
        if (_isInit.HasValue)
        {
            return _isInit.Value;
        }
        
        try
        {
            if (!ValidVersion())
            {
                return false;
            }

            var hasLicense = HasLicense();
            
            if (!hasLicense)
            {
                _isInit = false;
                return _isInit.Value;
            }

            // If faces for the target method are waiting, migration is offered whatever method is
            // currently selected.
            var hasOldFaces = await GetExistsFacesAsync();
            if (hasOldFaces)
            {
                _isInit = true;
                return _isInit.Value;
            }

            var isNewerMethod = await IsNewerMethodAsync();

            // With no waiting faces, migration is offered only when the current method is older
            // than the target.
            _isInit = !isNewerMethod;

            return _isInit.Value;
        }
        catch (Exception)
        {
            _isInit = false;
            return _isInit.Value;
        }
    }

    private async Task<bool> IsNewerMethodAsync()
    {
        var method = await _faceMethodSelector.Value.GetRecognitionMethodNameAsync();
        return method.Version >= _migrationMethodEngineString.Version;
    }

    private async Task<bool> GetExistsFacesAsync()
    {
        var migrationDatabase = _migrationDatabase.Value;

        // The lookup stops after five seconds or when the migration is cancelled, whichever
        // happens first. The resulting exception falls into IsAvailableAsync's catch and gives
        // false.
        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(5));
        using var combined = CancellationTokenSource.CreateLinkedTokenSource(_cts.Token, timeout.Token);

        var faces = await migrationDatabase.GetAvailableFaceMigration(MigrationMethodName, combined.Token);

        return faces;
    }

    private bool HasLicense()
    {
        var val = _faceRecognitionMigration.Value.LicenseInfo;
        if (val.IsLicenseExpired)
        {
            return false;
        }
        
        bool hasLicense;
        // A missing or zero "matcher12v30" limit means no license, and an expired license is
        // rejected before this lookup.
        var maxFaceRecognitions = val.GetLicenseMaxValue("matcher12v30");
        if (maxFaceRecognitions != null)
        {
            hasLicense = maxFaceRecognitions.Value > 0;
        }
        else
        {
            hasLicense = false;
        }

        return hasLicense;
    }
    
    private static bool ValidVersion()
    {
        var faceSdkConfig = GetFaceSdkConfigs();
        
        if (faceSdkConfig == null)
        {
            return false;
        }

        // Version.Parse throws on a null or malformed string, such as a folder name without "_v",
        // and IsAvailableAsync turns that into false. Parts compare numerically, so "3.3" (minor
        // 3) is below "3.20" (minor 20).
        var currentVersion = Version.Parse(faceSdkConfig.Version);
        if (currentVersion < Version.Parse("3.20"))
        {
            return false;
        }
        
        return true;
    }
    
    public static int ExtractVersionMethod(string input)
    {
        // Регулярное выражение для поиска числа в начале строки
        var pattern = @"^(\d+)(?:v(\d+).*?)?$";
        // The leading digits must be followed by "v" and more digits, or by nothing: "12v30" gives
        // 12, "12v30x" gives 12, "12x" and "v30" give 0, and digits too large for an int also give
        // 0.
        var match = Regex.Match(input, pattern);

        if (!match.Success)
        {
            return 0;
        }

        var versionString = match.Groups[1].Value;
        return int.TryParse(versionString, out var version) ? version : 0;
    }

    public void Prepare()
    {
        // The async lambda is started but not awaited, so Prepare returns at once and exceptions
        // inside do not reach the caller. Completion is signalled only through
        // PrepareCompletedAsync.
        Task.Factory.StartNew(async () =>
        {
            _logger?.LogInformation("{name} Prepare to work", GetType().Name);
            
            var methodConfig = Consts.GetMigrationMethodConfigFilePath();
            // CompleteAsync reads this pending file back on success and deletes it in every case.
            await File.WriteAllTextAsync(methodConfig, MigrationMethodName);

            var lastFaceSdk = GetFaceSdkConfigs();
            if (lastFaceSdk != null)
            {
                var config = _integrationConfiguration.GetCurrentConfigClone();
                
                // Any FaceSDK entry is dropped, whatever its letter case, so only the newest
                // folder found is left registered.
                config.IntegrationsEngines.RemoveWhere(x => x.Name.Equals(FaceSdkName, StringComparison.InvariantCultureIgnoreCase));
                config.IntegrationsEngines.Add(lastFaceSdk);
                
                _integrationConfiguration.TryUpdate(config);
            }

            PrepareCompletedAsync?.Invoke(this, EventArgs.Empty);
        });
    }

    private static IntegrationsEngineConfig? GetFaceSdkConfigs()
    {
        var baseDir = AppDomain.CurrentDomain.BaseDirectory;
        
        var componentsFolder =  Path.Combine(baseDir, "Components");
        if (!Directory.Exists(componentsFolder))
        {
            return null;
        }

        // Folders sort by parsed version, and unparsable versions count as 0.0, so the highest
        // parsable version is chosen. Last throws when the Components folder has no FaceSDK
        // subfolder.
        return Directory.GetDirectories(componentsFolder)
            .Where(FaceSDKFiles)
            .Select(p => new IntegrationsEngineConfig(FaceSdkName, GetPath(p, baseDir), GetVersionFromPath(p)))
            .ToList()
            .OrderBy(ParseVersion)
            .Last();
    }

    private static bool FaceSDKFiles(string dir) => Path.GetFileName(dir).StartsWith(FaceSdkName, StringComparison.OrdinalIgnoreCase);

    private static Version ParseVersion(IntegrationsEngineConfig x) => Version.TryParse(x.Version, out var result) ? result : new();

    private static string GetPath(string x, string baseDir)
    {
        // Paths under the application folder are stored relative to it; any other path is kept
        // absolute.
        return x.StartsWith(baseDir) ? Path.GetRelativePath(AppDomain.CurrentDomain.BaseDirectory, x) : x;
    }
    
    public void Start()
    {
        _serviceTask = StartServiceThread(_cts.Token);
    }
    
    public async Task CancelAsync()
    {
        if (!_cts.IsCancellationRequested)
        {
            // The running migration is cancelled first, then awaited, so the report below is
            // written only after it has stopped.
            await _cts.CancelAsync();
        }

        if (_serviceTask is not null)
        {
            try
            {
                await _serviceTask;
            }
            catch (OperationCanceledException) { }
        }

        _cts.Dispose();

        if (_isCompleted)
        {
            return;
        }
        
        // A cancelled run saves the last received progress as Cancelled and completes without
        // success, leaving method.config unchanged.
        await SaveReportAsync(_progress, MigrationStatus.Cancelled, CancellationToken.None);
        await CompleteAsync();
    }

    public IMigrationProgressResult GetProgressResult()
    {
        return _progress;
    }

    public async ValueTask DisposeAsync()
    {
        if (!_cts.IsCancellationRequested)
        {
            await _cts.CancelAsync();
        }

        _cts.Dispose();

        if (_serviceTask is not null)
        {
            await _serviceTask;
        }

        await CompleteAsync();
    }
    
    private Task SaveReportAsync(FaceMigrationProgressResult report, MigrationStatus status, CancellationToken token)
    {
        return _faceRecognitionMigration.Value.AddMigrationReport(GetMigrationId(), "3DiVi_12v30", report, status, token);
    }
    
    private async Task CompleteAsync(bool isSuccess = false)
    {
        _isCompleted = true;
        if (isSuccess)
        {
            var newMethodCapture = await File.ReadAllTextAsync(Consts.GetMigrationMethodConfigFilePath());
            // The engine's conf/method.config receives the target method name only after a
            // finished run, including one that reported failed faces.
            var methodConfigPath = Path.Combine(_integrationConfiguration.GetConfigEngine("3DiVi").Source, "conf", "method.config");
            await File.WriteAllTextAsync(methodConfigPath, newMethodCapture);
        }
        
        // The pending file is deleted on every path, so a later Prepare starts from a fresh file.
        File.Delete(Consts.GetMigrationMethodConfigFilePath());
        MigrationCompletedAsync?.Invoke(this, EventArgs.Empty);
    }
    
    /// <summary>
    /// LongRunning gives the first part its own thread, and Unwrap makes the stored task finish
    /// only when the async body ends, so CancelAsync and DisposeAsync really wait for it.
    /// </summary>
    private Task StartServiceThread(CancellationToken cancellationToken) => Task.Factory.StartNew(async _ =>
    {
        try
        {
            var report = await _faceRecognitionMigration.Value.MigrateFaceTemplatesAsync(_progressMigration, cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();

            // Even one failed face object marks the report as Error, yet the run still completes
            // as a success: three failures give Error, and method.config is still written.
            var status = report.FailedFaceObjects.Count > 0 ? MigrationStatus.Error : MigrationStatus.Done;
            await SaveReportAsync(report, status, cancellationToken);

            await CompleteAsync(isSuccess: true);
        }
        catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested) { }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "{name} migration failed", GetType().Name);
            // A failure is reported with the last progress received rather than a final report,
            // and with no token, so the save is not cancelled as well.
            await SaveReportAsync(_progress, MigrationStatus.Error, CancellationToken.None);
            await CompleteAsync();
        }
    }, TaskCreationOptions.LongRunning, cancellationToken).Unwrap();

    private void UpdateProgress(FaceMigrationProgressResult obj)
    {
        // The latest progress is kept so that cancel and error reports can record how far the run
        // got.
        _progress = obj;
    }

    private static string? GetVersionFromPath(string path)
    {
        var fileName = Path.GetFileName(path);
        if (string.IsNullOrEmpty(fileName))
        {
            return string.Empty;
        }

        // The version is the text after the last "_v": "FaceSDK_v3.20" gives "3.20",
        // "FaceSDK_v1_v2" gives "2", and a name without "_v" gives null.
        var index = fileName.LastIndexOf("_v", StringComparison.OrdinalIgnoreCase);
        return index < 0 ? null : fileName[(index + 2)..];
    }

    private string? GetMigrationId()
    {
        // The report id comes from the class's ServiceMigrationName attribute; without the
        // attribute it is an empty string.
        var attribute = GetType().GetCustomAttribute(typeof(ServiceMigrationNameAttribute)) as ServiceMigrationNameAttribute;
        if (attribute != null)
        {
            return attribute.MigrationId;
        }

        return string.Empty;
    }
}
