// Stands in for Catel's Catel.Services.ILanguageSource.
using System.Globalization;

namespace Catel.Services;

public interface ILanguageSource
{
    string GetString(string resourceName, CultureInfo culture);
}
