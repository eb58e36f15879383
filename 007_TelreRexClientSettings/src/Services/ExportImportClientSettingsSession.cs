using System.Collections.ObjectModel;
using TelreRex.Client.Localization;
using TelreRex.Client.SDK;
using TelreRex.Enterprise.SDK.Core;

namespace TelreRex.ClientSettings.Services;

/// <summary>
/// The client settings profiles kept on the enterprise server, over a signed-in settings service
/// that this session owns. InitAsync reads the names and reports a failure to the reporter; a failed
/// operation later throws with the server's errors.
/// </summary>
internal sealed class ExportImportClientSettingsSession : IExportImportClientSettingsSession
{
    private readonly IEnterpriseClientSettingsService _service;
    private readonly AuthenticationServiceReporter _reporter;

    public ObservableCollection<string> AvailableProfiles { get; } = [];

    public ExportImportClientSettingsSession(IEnterpriseClientSettingsService service, AuthenticationServiceReporter reporter)
    {
        _service = service ?? throw new ArgumentNullException(nameof(service));
        _reporter = reporter ?? throw new ArgumentNullException(nameof(reporter));
    }

    public async Task InitAsync(CancellationToken cancellationToken)
    {
        var result = await _service.GetProfilesNamesAsync(cancellationToken);
        if (!result.TryGetResult(out var names, out var errors))
        {
            foreach (var error in errors)
            {
                _reporter.EnterpriseServerError(error);
            }

            return;
        }

        AvailableProfiles.Clear();
        foreach (var name in names)
        {
            AvailableProfiles.Add(name);
        }
    }

    public async Task SaveProfileAsync(string profileName, byte[] data, CancellationToken cancellationToken)
    {
        ThrowOnFailure(await _service.SaveProfileAsync(profileName, data, cancellationToken));
        if (!AvailableProfiles.Contains(profileName))
        {
            AvailableProfiles.Add(profileName);
        }
    }

    public async Task<bool> DeleteProfileAsync(string profile, CancellationToken cancellationToken)
    {
        ThrowOnFailure(await _service.DeleteProfileAsync(profile, cancellationToken));
        return AvailableProfiles.Remove(profile);
    }

    public async Task<byte[]?> GetProfileAsync(string profile, CancellationToken cancellationToken)
    {
        var result = await _service.GetProfileAsync(profile, cancellationToken);
        ThrowOnFailure(result);
        return result.Result;
    }

    private static void ThrowOnFailure(WebOperationResult result)
    {
        if (!result.Success)
        {
            throw new InvalidOperationException(string.Join(Environment.NewLine, result.Errors));
        }
    }

    public void Dispose()
    {
        _service.Dispose();
    }
}
