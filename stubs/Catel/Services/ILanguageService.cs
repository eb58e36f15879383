// Stands in for Catel's Catel.Services.ILanguageService: texts by key from the registered sources, in the
// preferred culture, else the fallback culture.
using System.Globalization;

namespace Catel.Services;

public interface ILanguageService
{
    CultureInfo PreferredCulture { get; set; }

    CultureInfo FallbackCulture { get; set; }

    void RegisterLanguageSource(ILanguageSource languageSource);

    string GetString(string resourceName);
}
