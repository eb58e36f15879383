/*
 * Describes one analytics server: its address, its credentials and its list of pairs. Validation
 * runs in two stages. The [Required] check on Uri runs first, then Validate adds any errors from
 * the credentials object.
 */
using System.ComponentModel.DataAnnotations;

namespace TelreRex.Integrations.PercoWeb.Models;

public record AnalyticsServer : IValidatableObject
{
    /// <summary>
    /// Backing field for Pairs, which lets the getter replace a null list.
    /// </summary>
    private readonly IReadOnlyList<Pair> _pairs;

    [Required(ErrorMessage = "Необходимо указать адрес сервера аналитики")]
    public required Uri Uri { get; init; }

    public required Credentials Credentials { get; init; }
    /// <summary>
    /// Returns an empty list when no value was set, so callers can enumerate without a null check.
    /// </summary>
    public required IReadOnlyList<Pair> Pairs { get => _pairs ?? []; init => _pairs = value; }

    public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
    {
        var results = new List<ValidationResult>();
        // No validateAllProperties flag is passed, so only [Required] property checks and the
        // credentials' own validation run. Their errors go into the same list.
        Validator.TryValidateObject(Credentials, new ValidationContext(Credentials), results);
        return results;
    }
}
