/*
 * Root settings object: one PercoWeb server plus any number of analytics servers. GetDescription
 * turns it into a view without credentials. Validate collects errors from the PercoWeb server and
 * checks for duplicates across the analytics servers. It then validates each analytics server, and
 * AnalyticsServer.Validate goes on to check its credentials.
 */
using TelreRex.Integrations.PercoWeb.Interfaces;
using System.ComponentModel.DataAnnotations;
using IConfigurationRoot = TelreRex.Integrations.PercoWeb.Interfaces.IConfigurationRoot;

namespace TelreRex.Integrations.PercoWeb.Models;

public record Configuration : IConfigurationRoot, IValidatableObject
{
    private readonly IReadOnlyList<AnalyticsServer> _analyticsServers;

    public required PercoWebServer PercoWebServer { get; init; }
    /// <summary>
    /// A null or unset list reads back as empty, so validation and description work with no
    /// analytics servers.
    /// </summary>
    public required IReadOnlyList<AnalyticsServer> AnalyticsServers { get => _analyticsServers ?? []; init => _analyticsServers = value; }

    /// <summary>
    /// Builds the description from each server's Uri and maps every pair through ToDescription, so
    /// no credentials are copied.
    /// </summary>
    public ConfigurationDescription GetDescription()
    {
        return new(
            PercoWebServer.Uri,
            [.. AnalyticsServers.Select(static r => new AnalyticsServerDescription(r.Uri, [.. r.Pairs.Select(static p => p.ToDescription())]))]
        );
    }

    public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
    {
        var results = new List<ValidationResult>();

        Validator.TryValidateObject(PercoWebServer, new ValidationContext(PercoWebServer), results);

        // Only the first duplicated address is reported. If three servers share one Uri, there is
        // still a single message.
        var repeatedAddress = AnalyticsServers.GroupBy(static r => r.Uri).FirstOrDefault(static r => r.Count() > 1);
        if (repeatedAddress != null)
            results.Add(new ValidationResult(
                string.Format(Resources.AnalyticsServerWithAddressAlreadyExist, repeatedAddress.Key)));

        // Verify point ids must be unique across all servers combined. The same id in two servers,
        // or twice in one server, gives one error.
        var repeatedVerifyPoint = AnalyticsServers.SelectMany(static r => r.Pairs)
            .GroupBy(static r => r.VerifyPointId)
            .FirstOrDefault(static r => r.Count() > 1);
        if (repeatedVerifyPoint != null)
            results.Add(new ValidationResult(
                string.Format(Resources.VerifyPointAlreadyUsing, repeatedVerifyPoint.Key)));

        // Each server's [Required] Uri is checked first. Its credentials are checked only if that
        // check passes.
        foreach (var item in AnalyticsServers)
            Validator.TryValidateObject(item, new ValidationContext(item), results);

        return results;
    }
}
