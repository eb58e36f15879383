/*
 * Builds parameter lists and request strings for the video API: a chain starting from Create adds
 * camera and date-range pairs, and CreateQueryString joins a method name with those pairs. Dates
 * use a fixed invariant format, independent of the machine's culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.AspNetCore.Http;

namespace TelreRex.UnifiedVideoApiClient.Assistants;

public static class QueryBuilder
{
    private const string DateFormat = "yyyy-MM-ddTHH:mm:ss";

    public static List<KeyValuePair<string, string>> Create() => new();

    public static List<KeyValuePair<string, string>> AddCamera(this List<KeyValuePair<string, string>> arguments, int cameraId)
    {
        // Zero and negative ids are rejected before anything is added.
        if (cameraId <= 0)
        {
            throw new ArgumentOutOfRangeException(nameof(cameraId));
        }

        arguments.Add(new ("cameraid", cameraId.ToString()));
        return arguments;
    }

    public static List<KeyValuePair<string, string>> AddDateRange(this List<KeyValuePair<string, string>> arguments,
        DateTime startTime, DateTime endTime)
    {
        // Equal start and end pass; on failure nothing has been added to the list.
        if (endTime < startTime)
        {
            throw new ArgumentException("Parameter 'endTime' cannot be less then 'startTime'!");
        }

        AddStartRange(arguments, startTime);
        AddEndRange(arguments, endTime);
        return arguments;
    }

    public static List<KeyValuePair<string, string>> AddStartRange(this List<KeyValuePair<string, string>> arguments, DateTime startTime)
    {
        arguments.Add(new("fromdatetime", startTime.ToString(DateFormat, CultureInfo.InvariantCulture)));
        return arguments;
    }

    public static List<KeyValuePair<string, string>> AddEndRange(this List<KeyValuePair<string, string>> arguments, DateTime endTime)
    {
        arguments.Add(new("todatetime", endTime.ToString(DateFormat, CultureInfo.InvariantCulture)));
        return arguments;
    }

    private static string CreateQueryString(string? baseUrl, string method,  KeyValuePair<string, string>[]? parameters)
    {
        var query = string.Empty;
        if (parameters != null)
        {
            string queryString = QueryString.Create(parameters)
                .ToUriComponent();
            // The encoded query is decoded again, so formatted times keep literal colons; method
            // "m" with the pair cameraid=3 gives "m?cameraid=3", and null parameters give just
            // "m".
            query = Uri.UnescapeDataString(queryString);
        }

        return baseUrl + method + query;
    }

    public static string CreateQueryString(string method, KeyValuePair<string, string>[]? parameters)
    {
        // A null baseUrl concatenates as empty text, so the result is just method plus query.
        return CreateQueryString(default, method, parameters);
    }
}
