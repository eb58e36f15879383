/*
 * Login result that, on failure, records whether the server answered 404, letting callers tell an
 * unknown login target apart from other failures.
 */
namespace TelreRex.Enterprise.SDK.Core;

public class LoginResult : WebRequiredResult<string>
{
    private LoginResult(string? token, bool success, IReadOnlyList<string>? errors, bool notFound) 
        : base(token, success, errors)
    {
        NotFound = notFound;
    }

    /// <summary>
    /// True only for results created by OnNotFound.
    /// </summary>
    public bool NotFound { get; }

    public static LoginResult OnNotFound(IReadOnlyList<string>? errors)
    {
        return new LoginResult(null, false, errors, true);
    }

    public static LoginResult OnSuccess(string token)
    {
        return new LoginResult(token, true, null, false);
    }

    public static new LoginResult OnFailure(IReadOnlyList<string>? errors)
    {
        return new LoginResult(null, false, errors, false);
    }
}
