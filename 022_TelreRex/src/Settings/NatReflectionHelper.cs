/*
 * Returns the ServerSettingAttribute PropertyName values on the public properties of the nested
 * type NatProperties inside the first assembly type named TelreRexServerSettings, each prefixed
 * with server.nat. and without repeats; if either type is missing, the result is an empty array.
 */
using System;
using System.Linq;
using System.Reflection;
using JetBrains.Annotations;

namespace TelreRex.Settings;

[PublicAPI]
public static class NatReflectionHelper
{
    public static string[] GetAll()
    {
        return GetIntegrationProperties();
    }

    private static string[] GetIntegrationProperties()
    {
        // Matching is by simple name only, so a type of that name in any namespace qualifies.
        var outerType = Assembly.GetExecutingAssembly().GetTypes().FirstOrDefault(x => x.Name == "TelreRexServerSettings");
        if (outerType != null)
        {
            var innerType = outerType.GetNestedTypes().FirstOrDefault(x => x.Name == "NatProperties");
            if (innerType != null)
            { 
                return innerType.GetProperties().SelectMany(prop => prop.GetCustomAttributes<ServerSettingAttribute>(false 
                    ).Select(attr => "server.nat." + attr.PropertyName)
                ).Distinct().ToArray();
            }
        }

        return Array.Empty<string>();
    }
}
