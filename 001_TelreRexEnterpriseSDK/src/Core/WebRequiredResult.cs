/*
 * Adds a typed result value to the web outcome, so a caller can take either the value or the
 * errors in one TryGetResult call.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Net;

namespace TelreRex.Enterprise.SDK.Core;

public class WebRequiredResult<TResult> : WebOperationResult
{
    public TResult Result { get; }

    public WebRequiredResult(TResult result, bool success, IReadOnlyList<string> errors, HttpStatusCode? statusCode = null) : base(success, errors, statusCode)
    {
        Result = result;
    }

    public static WebRequiredResult<TResult> OnSuccess(TResult result, HttpStatusCode? statusCode = null)
    {
        return new WebRequiredResult<TResult>(result, true, null, statusCode);
    }

    /// <summary>
    /// Hides the base factory so failures keep this generic type, with Result left at its default.
    /// </summary>
    public static new WebRequiredResult<TResult> OnFailure(IReadOnlyList<string> errors, HttpStatusCode? statusCode = null)
    {
        return new WebRequiredResult<TResult>(default!, false, errors, statusCode);
    }

    /// <summary>
    /// Returns Success and copies out both fields; result holds a value only on true, errors only
    /// on false.
    /// </summary>
    public bool TryGetResult([NotNullWhen(true)] out TResult result, [NotNullWhen(false)] out IReadOnlyList<string>? errors)
    {
        result = Result;
        errors = Errors;
        return Success;
    }
}
