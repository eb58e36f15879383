// Stands in for Catel's Catel.Services.LanguageResourceSource: the .resx resources of an assembly.
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace Catel.Services;

public class LanguageResourceSource : ILanguageSource
{
    private readonly ResourceManager _resourceManager;

    public LanguageResourceSource(string assemblyName, string namespaceName, string resourceFileName)
        => _resourceManager = new ResourceManager($"{namespaceName}.{resourceFileName}", Assembly.Load(assemblyName));

    public string GetString(string resourceName, CultureInfo culture)
    {
        try
        {
            return _resourceManager.GetString(resourceName, culture);
        }
        catch (MissingManifestResourceException)
        {
            return null;
        }
    }
}
