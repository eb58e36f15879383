/*
 * Collects, by reflection over every type in the executing assembly, the PropertyName of each
 * ServerSettingAttribute marked IsIntegration on any public or non-public, instance or static
 * property; GetWithUTF8 keeps only those also marked IsEncodingUtf8, while GetAll keeps them all.
 */
using System.Linq;
using System.Reflection;
using JetBrains.Annotations;

namespace TelreRex.Settings;

[PublicAPI]
public static class IntegrationReflectionHelper
{
    public static string[] GetWithUTF8()
    {
        return GetIntegrationProperties(attr => attr.IsEncodingUtf8);
    }

    public static string[] GetAll()
    {
        return GetIntegrationProperties(_ => true);
    }

    private static string[] GetIntegrationProperties(System.Func<ServerSettingAttribute,bool> filter)
    {
        // Attributes are read with inherit false, and Distinct folds a name declared on several
        // properties or types into one entry.
        return Assembly.GetExecutingAssembly().GetTypes().SelectMany(type =>
                        type.GetProperties(
                            BindingFlags.Public 
                            | BindingFlags.NonPublic 
                            | BindingFlags.Instance 
                            | BindingFlags.Static
                        ))
            .SelectMany(prop => prop.GetCustomAttributes<ServerSettingAttribute>(false)
                .Where(attr => attr.IsIntegration)
                .Where(attr => filter(attr))
                .Select(attr => attr.PropertyName)).Distinct().ToArray();
    }
}
