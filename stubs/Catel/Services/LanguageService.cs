// Stands in for Catel's Catel.Services.LanguageService.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Catel.Services;

public class LanguageService : ILanguageService
{
    private readonly List<ILanguageSource> _sources = new();

    public CultureInfo PreferredCulture { get; set; } = CultureInfo.CurrentUICulture;

    public CultureInfo FallbackCulture { get; set; } = CultureInfo.InvariantCulture;

    public void RegisterLanguageSource(ILanguageSource languageSource)
    {
        lock (_sources)
        {
            _sources.Insert(0, languageSource);
        }
    }

    /// <summary>
    /// The text from the last registered source that has it; null when none has it.
    /// </summary>
    public string GetString(string resourceName)
    {
        ILanguageSource[] sources;
        lock (_sources)
        {
            sources = _sources.ToArray();
        }

        return new[] { PreferredCulture, FallbackCulture }
            .SelectMany(culture => sources.Select(source => source.GetString(resourceName, culture)))
            .FirstOrDefault(text => text != null);
    }
}
