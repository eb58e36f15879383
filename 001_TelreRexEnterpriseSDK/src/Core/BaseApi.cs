/*
 * Base for API clients that share an internal HTTP client and build request URIs under api/ plus a
 * controller name on the given address.
 */
namespace TelreRex.Enterprise.SDK.Core;

using System.Text;

public abstract class BaseApi
{
    private protected readonly HttpClientInternal _httpClientInternal;
    
    private readonly string _controllerName;
    private readonly Uri _address;
    
    private protected BaseApi(
        HttpClientInternal httpClientInternal,
        Uri address,
        string controllerName)
    {
        _httpClientInternal = httpClientInternal;
        _address = address;
        _controllerName = controllerName;
    }

    protected Uri GetUri(string endPoint = "", string query = "")
    {
        StringBuilder path = new StringBuilder("api/").Append(_controllerName);

        if (!string.IsNullOrEmpty(endPoint))
        {
            path.Append('/').Append(endPoint);
        }

        // Setting Path replaces any path already in the address; controller users with endpoint 5
        // gives api/users/5, and an empty endpoint gives api/users.
        return new UriBuilder(_address)
        {
            Path = path.ToString(),
            Query = query
        }.Uri;
    }
}
