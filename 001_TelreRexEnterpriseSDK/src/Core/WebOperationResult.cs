/*
 * Carries a web call's outcome: a success flag, an optional HTTP status code and error messages,
 * which the factory methods set only on failure.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Net;

namespace TelreRex.Enterprise.SDK.Core;

public class WebOperationResult
{
    /// <summary>
    /// Lets nullable analysis treat Errors as non-null once Success is false; OnSuccess leaves it
    /// null.
    /// </summary>
    [MemberNotNullWhen(false, nameof(Errors))]
    public bool Success { get; }

    public IReadOnlyList<string> Errors { get; }

    public HttpStatusCode? StatusCode { get; }

    public WebOperationResult(bool success, IReadOnlyList<string> errors, HttpStatusCode? statusCode)
    {
        Success = success;
        Errors = errors;
        StatusCode = statusCode;
    }

    public static WebOperationResult OnSuccess(HttpStatusCode? statusCode = null)
    {
        return new WebOperationResult(true, null, statusCode);
    }

    public static WebOperationResult OnFailure(IReadOnlyList<string> errors, HttpStatusCode? statusCode = null)
    {
        return new WebOperationResult(false, errors, statusCode);
    }
}
