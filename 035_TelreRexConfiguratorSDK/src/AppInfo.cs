/*
 * Holds an application name and company name, rejecting null for either; the parameterless
 * constructor uses the literal strings "AppName" and "CompanyName".
 */
namespace TelreRex.Configurator.SDK;

public class AppInfo
{
    public string AppName { get; }
    public string CompanyName { get; }
    
    public AppInfo() : this("AppName", "CompanyName")
    {
    }

    public AppInfo(string appName, string companyName)
    {
        AppName = appName ?? throw new ArgumentNullException(nameof(appName));
        CompanyName = companyName ?? throw new ArgumentNullException(nameof(companyName));
    }
}
